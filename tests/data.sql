INSERT INTO productlevel VALUES (1, 'Main store'), (2, 'Kitchen'), (3, 'Bar');
INSERT INTO staffrole_viewinventory VALUES (1, 2), (1, 3);
INSERT INTO materialgroup VALUES (1, 'G01', 'Dry goods'), (2, 'G02', 'Drinks "cold"');
INSERT INTO materialdept VALUES (1, 1, 'Rice'), (2, 1, 'Sauces "house"'), (3, 2, 'Soft drinks');
INSERT INTO materials VALUES (1, 'M001', 'Jasmine rice', 1), (2, 'M002', 'Fish sauce <1L>', 2), (3, 'M003', 'Cola', 3), (4, 'M004', 'Soy sauce', 2);
INSERT INTO stockcountconfig VALUES (2, 2, 2), (2, 2, 3), (1, 2, 1);
INSERT INTO materialshowamount VALUES (1, 1), (2, 1), (2, 4);
