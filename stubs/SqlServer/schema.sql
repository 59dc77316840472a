-- The ZENSALIX tables as the SQL Server stand-in (SQLite) holds them.
CREATE TABLE StudentFeesPayment (Id INTEGER PRIMARY KEY, OrderId TEXT, OrderStatus TEXT, PaymentResponse TEXT, CreatedDate TEXT);
CREATE TABLE Payment (Id INTEGER PRIMARY KEY, OrderId TEXT, OrderStatus TEXT, PaymentResponse TEXT, CreatedDate TEXT);
CREATE TABLE PaymentTransactions (Id INTEGER PRIMARY KEY, OrderNo TEXT, StatusJson TEXT, Date TEXT);
