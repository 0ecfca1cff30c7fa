-- A small working catalogue for a new database; run once, after the first start has created the schema.

INSERT INTO "GeneralSettings" ("ConfigKey", "ConfigValue") VALUES
 ('ExpressMinPurchaseAmount', '5000.00'),
 ('c_SizeAttrId', '3');

INSERT INTO "AddressProvinces" ("IDAddressProvince", "Name", "IsActive") VALUES
 (1, 'San José', true), (2, 'Alajuela', true), (3, 'Cartago', true), (4, 'Heredia', true), (7, 'Limón', false);

INSERT INTO "AddressCantons" ("IDAddressCanton", "IDAddressProvince", "Name", "IsActive") VALUES
 (101, 1, 'San José', true), (102, 1, 'Escazú', true), (103, 1, 'Desamparados', true),
 (201, 2, 'Alajuela', true), (202, 2, 'San Ramón', true),
 (301, 3, 'Cartago', true), (302, 3, 'Paraíso', true),
 (401, 4, 'Heredia', true), (402, 4, 'Barva', true),
 (701, 7, 'Limón', false);

INSERT INTO "AddressDistricts" ("IDAddressDistrict", "IDAddressCanton", "Name", "IsActive") VALUES
 (10101, 101, 'Carmen', true), (10102, 101, 'Merced', true), (10103, 101, 'Hospital', true),
 (10201, 102, 'Escazú', true), (10202, 102, 'San Antonio', true), (10203, 102, 'San Rafael', true),
 (10301, 103, 'Desamparados', true), (10302, 103, 'San Miguel', true),
 (20101, 201, 'Alajuela', true), (20102, 201, 'San José', true), (20201, 202, 'San Ramón', true),
 (30101, 301, 'Oriental', true), (30102, 301, 'Occidental', true), (30201, 302, 'Paraíso', true),
 (40101, 401, 'Heredia', true), (40102, 401, 'Mercedes', true), (40201, 402, 'Barva', true),
 (70101, 701, 'Limón', false);

INSERT INTO "ShopTypes" ("IDShopType", "Description") VALUES (1, 'Farmacia'), (2, 'Express'), (3, 'Bodega');
INSERT INTO "ShopPhoneTypes" ("IDShopPhoneType", "Description") VALUES (1, 'Principal'), (2, 'WhatsApp'), (3, 'Fax');

-- 1 open at every hour, with room in its block; 2 a franchise with no schedule (always closed) and a full block;
-- 3 no pick-up (ToGo); 4 a warehouse with no delivery areas; 5 inactive.
INSERT INTO "Shops" ("IDShop", "Code", "Name", "IDShopType", "Address", "IDAddressProvince", "IDAddressCanton", "IDAddressDistrict",
 "Latitude", "Longitude", "IsFranchise", "AllowToGo", "IsActive") VALUES
 (1, 'SJ01', 'Farmacia Central San José', 1, 'Avenida Central, calles 2 y 4', 1, 101, 10101, 9.9326, -84.0795, false, true, true),
 (2, 'ES01', 'Express Escazú', 2, 'Centro Comercial Multiplaza', 1, 102, 10201, 9.9187, -84.1390, true, true, true),
 (3, 'AL01', 'Farmacia Alajuela', 1, 'Frente al parque central', 2, 201, 20101, 10.0163, -84.2116, false, false, true),
 (4, 'HE01', 'Bodega Heredia', 3, 'Zona industrial de Barreal', 4, 401, 40101, 9.9981, -84.1165, false, true, true),
 (5, 'CA01', 'Farmacia Cartago', 1, 'Costado sur de las Ruinas', 3, 301, 30101, 9.8644, -83.9194, false, true, false);
SELECT setval(pg_get_serial_sequence('"Shops"', 'IDShop'), 5);
SELECT setval(pg_get_serial_sequence('"ShopTypes"', 'IDShopType'), 3);
SELECT setval(pg_get_serial_sequence('"ShopPhoneTypes"', 'IDShopPhoneType'), 3);

INSERT INTO "ShopPhones" ("IDShop", "IDShopPhoneType", "Number") VALUES
 (1, 1, '2222-1010'), (1, 2, '8888-1010'), (2, 1, '2288-2020'), (3, 1, '2440-3030'), (4, 3, '2293-4040');

INSERT INTO "ShopSchedules" ("IDShop", "DayOfWeek", "OpenTime", "CloseTime")
 SELECT 1, d, interval '0 hours', interval '24 hours' FROM generate_series(0, 6) d
 UNION ALL SELECT 3, d, interval '8 hours', interval '20 hours' FROM generate_series(1, 6) d
 UNION ALL SELECT 4, d, interval '7 hours', interval '17 hours' FROM generate_series(1, 5) d
 UNION ALL SELECT 5, d, interval '8 hours', interval '18 hours' FROM generate_series(0, 6) d;

INSERT INTO "ScheduledBlocks" ("IDShop", "StartTime", "EndTime", "Capacity", "Reserved") VALUES
 (1, interval '0 hours', interval '24 hours', 10, 2),
 (2, interval '0 hours', interval '24 hours', 5, 5),
 (3, interval '8 hours', interval '12 hours', 4, 1), (3, interval '12 hours', interval '16 hours', 4, 4), (3, interval '16 hours', interval '20 hours', 4, 0);

INSERT INTO "DeliveryAreas" ("IDShop", "IDAddressProvince", "IDAddressCanton", "IDAddressDistrict", "DeliveryCost", "IsActive") VALUES
 (1, 1, 101, 10101, 1000, true), (1, 1, 101, 10102, 1000, true), (1, 1, 102, 10201, 1500, true), (1, 1, 103, 10301, 1500, false),
 (2, 1, 102, 10201, 1200, true), (2, 1, 102, 10202, 1200, true),
 (3, 2, 201, 20101, 1000, true), (3, 2, 201, 20102, 1300, true),
 (5, 3, 301, 30101, 1000, true);

-- Type 1 = banner; group 1 = pagos en línea, group 2 = inicio.
INSERT INTO "ImageFiles" ("IDImageType", "IDImageGroup", "Name", "URL", "SortOrder", "IsActive") VALUES
 (1, 1, 'Pague en línea', 'https://cdn.lanlanix.example/banners/pago-en-linea.jpg', 1, true),
 (1, 1, 'Tarjetas aceptadas', 'https://cdn.lanlanix.example/banners/tarjetas.jpg', 2, true),
 (1, 1, 'Promoción anterior', 'https://cdn.lanlanix.example/banners/anterior.jpg', 3, false),
 (1, 2, 'Bienvenida', 'https://cdn.lanlanix.example/banners/inicio.jpg', 1, true);
