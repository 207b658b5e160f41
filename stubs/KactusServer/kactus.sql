-- Stand-in for the Kactus application server's database (stubs/KactusServer): its seed.
CREATE TABLE usuarios (cod_usua TEXT PRIMARY KEY, nom_usua TEXT, cla_usua TEXT, tip_usua TEXT);
INSERT INTO usuarios VALUES ('admin', 'Administrador', 'kactus', 'A');
INSERT INTO usuarios VALUES ('jperez', 'Juan Perez', 'clave1', 'U');
CREATE TABLE programas (cod_prog TEXT PRIMARY KEY, pat_prog TEXT);
INSERT INTO programas VALUES ('NMNOMINA', 'C:\Kactus\NmNomina.exe');
INSERT INTO programas VALUES ('NMRMT', 'C:\Kactus\NmRmt.exe');
CREATE TABLE empleados (cod_empl INTEGER PRIMARY KEY, nom_empl TEXT, cod_empr TEXT);
INSERT INTO empleados VALUES (1, 'Ana Gomez', '01');
INSERT INTO empleados VALUES (2, 'Luis Diaz', '01');
INSERT INTO empleados VALUES (3, 'Marta Ruiz', '02');
CREATE TABLE salidas (cod_usua TEXT, cod_prog TEXT, fec_sali TEXT);
CREATE TABLE rmt (cod_usua TEXT, cod_empr TEXT, datos TEXT);
