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

-- Products. Settings of the product detail and of the user token.
INSERT INTO "GeneralSettings" ("ConfigKey", "ConfigValue") VALUES
 ('AllowDokkaCombos', 'true'), ('AllowDetailCombos', 'true'), ('DefaultCombosShop', 'SJ01'),
 ('SecurityTokenSource', 'APP'), ('UserSorceRequired', 'false'), ('UserTokenRequired', 'true'), ('UserTokenMinutes', '60');

INSERT INTO "ProductCategories" ("IDProductCategory", "IDProductCategoryParent", "Name", "ImageURL", "SortOrder", "IsLanding", "IsActive") VALUES
 (1, 0, 'Medicamentos', 'https://cdn.lanlanix.example/cat/medicamentos.jpg', 1, true, true),
 (2, 0, 'Cuidado personal', 'https://cdn.lanlanix.example/cat/cuidado.jpg', 2, true, true),
 (3, 0, 'Bebé', 'https://cdn.lanlanix.example/cat/bebe.jpg', 3, false, true),
 (4, 0, 'Temporada', NULL, 4, true, false),
 (11, 1, 'Analgésicos', NULL, 1, true, true), (12, 1, 'Vitaminas', NULL, 2, false, true), (13, 1, 'Antigripales', NULL, 3, false, false),
 (21, 2, 'Cuidado del cabello', NULL, 1, false, true), (22, 2, 'Higiene bucal', NULL, 2, false, true),
 (31, 3, 'Pañales y toallitas', NULL, 1, false, true);
SELECT setval(pg_get_serial_sequence('"ProductCategories"', 'IDProductCategory'), 31);

INSERT INTO "ProductBrands" ("IDProductBrand", "Name", "IsActive") VALUES
 (1, 'Farmalab', true), (2, 'Bienestar', true), (3, 'Pequeñín', true), (4, 'Sonrisa', true), (5, 'Antigua', false);
INSERT INTO "ProductTypes" ("IDProductType", "Name") VALUES (1, 'Medicamento'), (2, 'Cuidado personal'), (3, 'Bebé');
INSERT INTO "Colors" ("IDColor", "Name", "HexCode", "IsActive") VALUES (1, 'Azul', '#1E40AF', true), (2, 'Rosado', '#EC4899', true), (3, 'Gris', '#6B7280', false);
SELECT setval(pg_get_serial_sequence('"ProductBrands"', 'IDProductBrand'), 5);
SELECT setval(pg_get_serial_sequence('"ProductTypes"', 'IDProductType'), 3);
SELECT setval(pg_get_serial_sequence('"Colors"', 'IDColor'), 3);

-- 1 and 2 share a molecule; 9 is inactive. Taxes are the tax rate in percent.
INSERT INTO "Products" ("IDProduct", "SKU", "Name", "Description", "Link", "IDProductCategory", "IDProductBrand", "IDProductType", "IDColor",
 "Molecule", "Tags", "ImageURL", "BasePrice", "Taxes", "Status", "IsFeatured", "IsFlashSale", "IsImpulse", "IsExchange",
 "ExchangeQuantity", "ExchangePrice", "Views") VALUES
 (1, '1001', 'Acetaminofén 500 mg', 'Caja de 10 tabletas para el dolor y la fiebre', 'acetaminofen-500-mg', 11, 1, 1, NULL,
  'Acetaminofén', 'dolor,fiebre', 'https://cdn.lanlanix.example/p/1001.jpg', 1200, 2, 'AC', true, false, true, false, 0, 0, 500),
 (2, '1002', 'Dolofín forte', 'Caja de 20 tabletas de acetaminofén', 'dolofin-forte', 11, 2, 1, NULL,
  'Acetaminofén', 'dolor', 'https://cdn.lanlanix.example/p/1002.jpg', 2500, 2, 'AC', false, true, false, false, 0, 0, 800),
 (3, '1003', 'Ibuprofeno 400 mg', 'Caja de 20 tabletas', 'ibuprofeno-400-mg', 11, 1, 1, NULL,
  'Ibuprofeno', 'dolor,inflamacion', 'https://cdn.lanlanix.example/p/1003.jpg', 1800, 2, 'AC', false, false, true, true, 2, 3000, 300),
 (4, '1004', 'Vitamina C 1000 mg', 'Frasco de 30 tabletas efervescentes', 'vitamina-c-1000', 12, 2, 1, NULL,
  'Ácido ascórbico', 'defensas', 'https://cdn.lanlanix.example/p/1004.jpg', 4200, 13, 'AC', true, true, false, false, 0, 0, 900),
 (5, '1005', 'Champú anticaspa', 'Botella de 400 ml', 'champu-anticaspa', 21, 2, 2, NULL,
  NULL, 'cabello', 'https://cdn.lanlanix.example/p/1005.jpg', 3900, 13, 'AC', true, false, false, false, 0, 0, 200),
 (6, '1006', 'Cepillo dental suave', 'Cepillo de cerdas suaves', 'cepillo-dental-suave', 22, 4, 2, 1,
  NULL, 'bucal', 'https://cdn.lanlanix.example/p/1006.jpg', 1500, 13, 'AC', false, false, false, true, 3, 2000, 120),
 (7, '1007', 'Pañales etapa 3', 'Paquete de 40 pañales', 'panales-etapa-3', 31, 3, 3, NULL,
  NULL, 'bebe', 'https://cdn.lanlanix.example/p/1007.jpg', 9500, 13, 'AC', false, false, false, false, 0, 0, 650),
 (8, '1008', 'Toallitas húmedas', 'Paquete de 80 toallitas', 'toallitas-humedas', 31, 3, 3, NULL,
  NULL, 'bebe', 'https://cdn.lanlanix.example/p/1008.jpg', 2200, 13, 'AC', false, false, true, false, 0, 0, 100),
 (9, '1009', 'Jarabe para la tos', 'Frasco de 120 ml', 'jarabe-tos', 11, 1, 1, NULL,
  'Dextrometorfano', 'tos', NULL, 3100, 2, 'IN', true, true, true, true, 2, 5000, 50);
SELECT setval(pg_get_serial_sequence('"Products"', 'IDProduct'), 9);

-- Attribute types: 1 presentation, 2 colour, 3 size (c_SizeAttrId).
INSERT INTO "ProductAttributes" ("IDProductAttribute", "IDProduct", "IDAttributeType", "AttributeName", "Value", "SKU", "Price", "IsActive") VALUES
 (1, 1, 1, 'Presentación', 'Unidad', '100101', 150, true), (2, 1, 1, 'Presentación', 'Caja de 10', '100102', NULL, true),
 (3, 6, 2, 'Color', 'Azul', '100601', NULL, true), (4, 6, 2, 'Color', 'Rosado', '100602', NULL, true), (5, 6, 2, 'Color', 'Gris', '100603', NULL, false),
 (6, 7, 3, 'Talla', 'P', '100701', 9000, true), (7, 7, 3, 'Talla', 'M', '100702', NULL, true), (8, 7, 3, 'Talla', 'G', '100703', 9900, true);
SELECT setval(pg_get_serial_sequence('"ProductAttributes"', 'IDProductAttribute'), 8);

INSERT INTO "ProductShops" ("IDProduct", "IDShop", "Price", "Stock") VALUES
 (1, 1, 1150, 40), (2, 1, 2500, 12), (3, 1, 1750, 30), (4, 1, 4200, 8), (5, 1, 3800, 15), (6, 1, 1500, 25), (7, 1, 9400, 10), (8, 1, 2200, 18),
 (1, 2, 1250, 5), (3, 2, 1800, 0), (7, 2, 9600, 3),
 (2, 3, 2450, 6), (4, 3, 4100, 2);

-- Delivery methods: 1 to the door, 2 pick-up in the shop.
INSERT INTO "ProductDeliveryMethods" ("IDProduct", "IDDeliveryMethod") VALUES
 (1, 1), (2, 1), (3, 1), (4, 1), (5, 1), (6, 1), (7, 1), (8, 1), (1, 2), (2, 2), (3, 2), (4, 2);

INSERT INTO "ImageFiles" ("IDImageType", "IDImageGroup", "IDProduct", "Name", "URL", "SortOrder", "IsActive") VALUES
 (3, 0, 1, 'Acetaminofén frente', 'https://cdn.lanlanix.example/p/1001-1.jpg', 1, true),
 (3, 0, 1, 'Acetaminofén reverso', 'https://cdn.lanlanix.example/p/1001-2.jpg', 2, true),
 (3, 0, 1, 'Empaque anterior', 'https://cdn.lanlanix.example/p/1001-0.jpg', 3, false),
 (3, 0, 7, 'Pañales', 'https://cdn.lanlanix.example/p/1007-1.jpg', 1, true);

INSERT INTO "ProductSteps" ("IDProduct", "StepNumber", "Name", "IDAttributeType") VALUES
 (6, 1, 'Escoja el color', 2), (7, 1, 'Escoja la talla', 3), (1, 1, 'Escoja la presentación', 1);

-- Links: 1 linked, 2 related, 3 recommended, 4 complements.
INSERT INTO "LinkedProducts" ("IDProduct", "IDProductLinked", "IDLinkType", "SortOrder") VALUES
 (1, 2, 1, 1), (1, 3, 2, 1), (1, 2, 2, 2), (1, 4, 3, 1), (1, 9, 3, 2), (7, 8, 4, 1), (6, 5, 4, 1), (7, 6, 1, 1);

INSERT INTO "ProductSets" ("IDProductSet", "Name", "Description", "IsActive") VALUES
 (1, 'Botiquín', 'Un analgésico y una vitamina', true), (2, 'Set de verano', 'Fuera de temporada', false);
SELECT setval(pg_get_serial_sequence('"ProductSets"', 'IDProductSet'), 2);
INSERT INTO "ProductSetCategoryConstraints" ("IDProductSet", "IDProductCategory") VALUES (1, 11), (1, 12), (2, 21);

INSERT INTO "CommentsByProduct" ("IDProduct", "IDClient", "ClientName", "Punctuation", "Comment", "IsActive", "CreateDate", "CreateProgId", "CreateUserId") VALUES
 (1, 1, 'Ana', 5, 'Me quitó el dolor de cabeza rápido', true, '2026-10-01 10:00', 'seed', 'seed'),
 (1, 2, 'Luis', 4, 'Buen precio', true, '2026-10-05 09:00', 'seed', 'seed'),
 (1, 3, 'Marta', 1, 'Comentario retirado', false, '2026-10-06 09:00', 'seed', 'seed'),
 (7, 1, 'Ana', 3, 'La talla M corre pequeña', true, '2026-11-02 15:30', 'seed', 'seed');

-- XMLObject is the cart line as SaveProductAsFavorite stores it (a CartProduct in XML).
INSERT INTO "ClientFavoriteProducts" ("IDClient", "IDProduct", "Sku", "Name", "XMLObject", "IsActive", "CreateDate") VALUES
 (1, 1, '1001', 'Acetaminofén 500 mg',
  '<CartProduct><IdProduct>1</IdProduct><Sku>1001</Sku><Name>Acetaminofén 500 mg</Name><Quantity>1</Quantity></CartProduct>', true, '2026-09-01'),
 (1, 7, '1007', 'Pañales etapa 3',
  '<CartProduct><IdProduct>7</IdProduct><Sku>1007</Sku><Name>Pañales etapa 3</Name><Quantity>1</Quantity></CartProduct>', true, '2026-09-02'),
 (1, 3, '1003', 'Ibuprofeno 400 mg',
  '<CartProduct><IdProduct>3</IdProduct><Sku>1003</Sku><Name>Ibuprofeno 400 mg</Name><Quantity>1</Quantity></CartProduct>', false, '2026-09-03'),
 (2, 4, '1004', 'Vitamina C 1000 mg',
  '<CartProduct><IdProduct>4</IdProduct><Sku>1004</Sku><Name>Vitamina C 1000 mg</Name><Quantity>1</Quantity></CartProduct>', true, '2026-09-04');

INSERT INTO "RecentSearches" ("IDClient", "IDProduct", "IDProductCategory", "Argument", "IsToCount", "IsActive", "CreateDate") VALUES
 (1, 0, 0, 'acetaminofen', true, true, '2026-12-01 08:00'), (1, 7, 31, 'panales', true, true, '2026-12-02 08:00'),
 (2, 0, 0, 'vitamina', true, true, '2026-12-03 08:00');

-- Carts and checkout.
INSERT INTO "GeneralSettings" ("ConfigKey", "ConfigValue") VALUES
 ('A_FranchiseVal', 'true'), ('AllowApplyCoupons', 'true'), ('DefaultSalonOrderTime', '20'), ('ValidateBinsCoupons', 'True'),
 ('DefaultTaxPercent', '13'), ('SeniorDiscountPercent', '10'), ('V_MaxNumberOfCards', 'true'), ('MaxNumberOfCards', '3'),
 ('V_MaxCardNumXDay', 'true'), ('MaxCardNumXDay', '3');

-- 3 is inactive.
INSERT INTO "Clients" ("IDClient", "Name", "LastName", "Email", "Identification", "Phone", "IsActive", "CreateDate", "CreateProgId", "CreateUserId",
 "IsAccountValidated", "HasInformedConsent", "MustChangePassword", "IdRegistrationType", "IdClientType") VALUES
 (1, 'Ana', 'Mora', 'ana.mora@example.com', '112340567', '8888-0001', true, '2026-01-10', 'seed', 'seed', true, true, false, 1, 1),
 (2, 'Luis', 'Rojas', 'luis.rojas@example.com', '204560789', '8888-0002', true, '2026-02-10', 'seed', 'seed', false, false, false, 2, 1),
 (3, 'Marta', 'Solís', 'marta.solis@example.com', '301230456', '8888-0003', false, '2026-03-10', 'seed', 'seed', true, true, false, 1, 1);
SELECT setval(pg_get_serial_sequence('"Clients"', 'IDClient'), 3);

INSERT INTO "DeliveryMethods" ("IDDeliveryMethod", "Name", "RequiresShop", "IsActive") VALUES
 (1, 'Entrega a domicilio', false, true), (2, 'Retiro en tienda', true, true), (3, 'Entrega programada', false, false);
INSERT INTO "PaymentMethods" ("IDPaymentMethod", "Name", "IsCard", "IsActive") VALUES
 (1, 'Tarjeta de crédito o débito', true, true), (2, 'Efectivo contra entrega', false, true), (3, 'Transferencia', false, false);
INSERT INTO "Taxes" ("IDTax", "Name", "Percent") VALUES (1, 'IVA', 13), (2, 'IVA medicamentos', 2);
SELECT setval(pg_get_serial_sequence('"DeliveryMethods"', 'IDDeliveryMethod'), 3);
SELECT setval(pg_get_serial_sequence('"PaymentMethods"', 'IDPaymentMethod'), 3);
SELECT setval(pg_get_serial_sequence('"Taxes"', 'IDTax'), 2);

-- The Botiquín set: an analgesic with a vitamin.
INSERT INTO "ProductSetSKURules" ("IDProduct1", "IDProduct2", "Price") VALUES (1, 4, 4800), (3, 4, 5400);

-- BombaCart: inventory presentation of the SKUs, delivery statuses, exchanges, gift certificates, surveys, client addresses.
INSERT INTO "GeneralSettings" ("ConfigKey", "ConfigValue") VALUES
 ('AllowDistanceMatrix', 'true'), ('PurchasePrimaryDeliveryStatus', '1'), ('CanceledPurchaseDeliveryStatus', '5');

UPDATE "ProductAttributes" SET "SkuType" = 1 WHERE "SKU" = '100101';
UPDATE "ProductAttributes" SET "SkuType" = 2 WHERE "SKU" = '100102';
UPDATE "Products" SET "SkuType" = 3 WHERE "SKU" = '1004';

INSERT INTO "DeliveryStatuses" ("IDDeliveryStatus", "Name") VALUES
 (1, 'Recibida'), (2, 'En preparación'), (3, 'En camino'), (4, 'Entregada'), (5, 'Cancelada');

-- Loaded exchanges; ProcessExchanges publishes the ones in force.
INSERT INTO "Exchanges" ("Laboratory", "Code", "Description", "CustomerMessage", "StartDate", "EndDate", "Stage", "IsActive", "CreateDate", "CreateProgId", "CreateUserId") VALUES
 ('Farmalab', 'CJ-100', 'Acetaminofén 3x2', 'Lleve 3 y pague 2', '2026-01-01', '2027-12-31', 1, true, '2026-01-01', 'seed', 'seed'),
 ('Bienestar', 'CJ-200', 'Vitamina C 4x3', 'Lleve 4 y pague 3', '2025-01-01', '2025-12-31', 1, false, '2025-01-01', 'seed', 'seed');
INSERT INTO "RedemptionRules" ("Sku", "ExchangeCode", "BuyQuantity", "GiftQuantity", "Description", "IsActive") VALUES
 ('1001', 'CJ-100', 2, 1, 'Por 2 cajas, 1 de regalo', true), ('1001', 'CJ-100', 4, 2, 'Por 4 cajas, 2 de regalo', true),
 ('1004', 'CJ-200', 3, 1, 'Por 3 frascos, 1 de regalo', false);

-- Gift certificates: with a card BIN, for one product, expired, inactive.
INSERT INTO "GiftCertificates" ("Code", "Amount", "Sku", "Bin", "ValidUntil", "IsActive") VALUES
 ('REGALO5000', 5000, NULL, NULL, '2027-12-31', true), ('VISA1000', 1000, NULL, '411111', NULL, true),
 ('PANAL500', 500, '1007', NULL, NULL, true), ('VENCIDO', 800, NULL, NULL, '2024-01-01', true), ('INACTIVO', 900, NULL, NULL, NULL, false);

INSERT INTO "SurveyQuestions" ("IDSurveyQuestion", "Text", "IsActive") VALUES
 (1, '¿Cómo califica la atención?', true), (2, '¿Cómo califica el tiempo de entrega?', true), (3, '¿Recomendaría la tienda?', false);
SELECT setval(pg_get_serial_sequence('"SurveyQuestions"', 'IDSurveyQuestion'), 3);

INSERT INTO "ClientAddresses" ("IDClientAddress", "IDClient", "Name", "Address", "IDAddressProvince", "IDAddressCanton", "IDAddressDistrict", "Latitude", "Longitude", "IsActive") VALUES
 (1, 1, 'Casa', 'Del parque de Escazú 200 m norte', 1, 102, 10201, 9.9187, -84.1390, true),
 (2, 2, 'Oficina', 'Avenida 2, San José', 1, 101, 10101, 9.9330, -84.0800, true);
SELECT setval(pg_get_serial_sequence('"ClientAddresses"', 'IDClientAddress'), 2);

-- Prilevo: colones per mile.
INSERT INTO "GeneralSettings" ("ConfigKey", "ConfigValue") VALUES ('MilesColonValue', '10');

-- Users: passwords (Ana: Clave-Ana1, Luis: Clave-Luis2, Marta inactive: Clave-Ana1), phones (Ana one mobile, Luis two),
-- client types, contact subjects, card types and the civil registry.
INSERT INTO "GeneralSettings" ("ConfigKey", "ConfigValue") VALUES
 ('AppUserTokenMinutes', '1440'), ('LoginCodeMinutes', '10'), ('AllowSMSLogin', 'true'),
 ('RecoverPasswordUrl', 'https://tienda.lanlanix.example/cambiar-clave/'), ('RecoverPasswordAppUrl', 'lanlanix://cambiar-clave/'),
 ('AccountValidationUrl', 'https://tienda.lanlanix.example/validar-cuenta/');
UPDATE "Clients" SET "PasswordHash" = 'XV6Bct3FaV7jj/+vyyh1gJUmncwWN//bhWdv5/Ofvhw=' WHERE "IDClient" IN (1, 3);
UPDATE "Clients" SET "PasswordHash" = 'ngWYStx63cgyVcadVidY0vAkSh5VDM1qSk41RDhhU1k=' WHERE "IDClient" = 2;

INSERT INTO "ClientPhones" ("IDClient", "Number", "IsMobile") VALUES
 (1, '88880001', true), (1, '22220001', false), (2, '88880002', true), (2, '87770002', true);
INSERT INTO "ClientTypes" ("IDClientType", "Name") VALUES (1, 'Persona'), (2, 'Empresa'), (3, 'Ciudadano de oro');
INSERT INTO "ClientInteractionSubjects" ("IDClientInteractionSubject", "Description", "Email", "IsVisible") VALUES
 (1, 'Consulta sobre un pedido', 'pedidos@lanlanix.example', true), (2, 'Queja', 'calidad@lanlanix.example', true),
 (3, 'Uso interno', 'sistemas@lanlanix.example', false);
INSERT INTO "CardTypes" ("IDCardType", "Name", "IsActive") VALUES (1, 'Visa', true), (2, 'Mastercard', true), (3, 'American Express', false);
INSERT INTO "Persons" ("Identification", "Name", "FirstLastName", "SecondLastName", "BirthDate") VALUES
 ('114560789', 'Eva', 'Vargas', 'Solano', '1990-04-12'), ('109870654', 'Ana', 'Paz', 'Castro', '1985-11-02');
SELECT setval(pg_get_serial_sequence('"ClientTypes"', 'IDClientType'), 3);
SELECT setval(pg_get_serial_sequence('"ClientInteractionSubjects"', 'IDClientInteractionSubject'), 3);
SELECT setval(pg_get_serial_sequence('"CardTypes"', 'IDCardType'), 3);
INSERT INTO "ClientAddresses" ("IDClientAddress", "IDClient", "Name", "Address", "IDAddressProvince", "IDAddressCanton", "IDAddressDistrict", "Latitude", "Longitude", "IsActive") VALUES
 (3, 2, 'Casa de playa', 'Frente a la playa', 2, 201, 20101, 10.0163, -84.2116, true);
SELECT setval(pg_get_serial_sequence('"ClientAddresses"', 'IDClientAddress'), 3);
