-- What the jobs need to run. The first admin signs in as admin@cp.example / Admin#2026 (PasswordHash made by
-- the Identity stand-in's PasswordHasher, Password by BaseController.encry); it is ID 2, which Admin/Index keeps
-- off the list, and holds every Link.
INSERT INTO Periods (id, date_from, date_to) VALUES (1, '-11-01', '-04-30'), (2, '-05-01', '-10-31');
INSERT INTO settings (id, text, value) VALUES (5, 'Contact e-mail', 'info@cp.example'), (6, 'E-mail signature', 'The CP team');
INSERT INTO scheme_1 (id, text) VALUES (1, 'Direct to Consumer'), (2, 'Direct to Retailer'), (3, 'eBook Direct to Consumer'), (4, 'eBook to Retailer'), (5, 'Author Orders'), (6, 'Promotional Orders');
INSERT INTO scheme_2 (id, text) VALUES (1, 'POD'), (2, 'Caldatec'), (3, 'Caldatec Full Color'), (4, 'Classic'), (5, 'Other');
INSERT INTO Links (ID, Name, Url, Show) VALUES
 (1, 'Dashboard', '/CP/Home/dashboard', 1), (2, 'Messages to authors', '/CP/Home/Index', 1), (3, 'Admins', '/CP/Admin/Index', 1),
 (4, 'FAQs', '/CP/FAQs/Index', 1), (5, 'Subscribers', '/CP/Subscribes/Index', 1), (6, 'Orders', '/CP/Orders/Index', 1),
 (7, 'Unmatched imports', '/CP/Orders/show2', 1), (8, 'Invoices', '/CP/History/Invoices', 1), (9, 'Activity log', '/CP/Logs/Index', 1),
 (10, 'Cron log', '/CP/CronJob/Index', 1), (11, 'Settings', '/CP/Settings/Index', 1), (12, 'Sliders', '/CP/Sliders/Index', 1),
 (13, 'Messages', '/CP/Messages/Index', 1);
INSERT INTO AspNetUsers (Id, Email, UserName, PasswordHash, SecurityStamp, LockoutEnabled, AccessFailedCount)
 VALUES ('6f1c2b9e-3d4a-4e5f-8a7b-1c2d3e4f5a6b', 'admin@cp.example', 'admin@cp.example', 'E5gRm4AeFWFTiDmqun6tZkUqfVBr8N3asQDWVq/6yEABQbhD6s3K37EcLKXxTMob', '0b7d4c1e-9f2a-4b3c-8d5e-6f7a8b9c0d1e', 1, 0);
INSERT INTO admin (ID, Name, Email, Mobile, Address, Username, Password, Date, Active, IsDelete, AspNetUserId)
 VALUES (2, 'Admin', 'admin@cp.example', '', '', 'admin@cp.example', 'rv3bsjwijJhnBaJgirlqT7OiO3tA8q7lWsNzthnVsIw=', '2026-01-01 00:00:00', 1, 0, '6f1c2b9e-3d4a-4e5f-8a7b-1c2d3e4f5a6b');
INSERT INTO AdminLinks (AdminID, LinkID) SELECT 2, ID FROM Links;
