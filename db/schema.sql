-- Nyx: MariaDB schema (a table per entity, named as the class, one column per stored property).

-- Framework (security stand-in): users with hashed passwords, and the passports of their sign-ins.
CREATE TABLE Usuario (
  Login VARCHAR(50) NOT NULL PRIMARY KEY,
  Password VARCHAR(200) NOT NULL
);

CREATE TABLE Passport (
  Token CHAR(32) NOT NULL PRIMARY KEY,
  UserId INT UNSIGNED NOT NULL,
  Login VARCHAR(50) NOT NULL,
  Dias INT NOT NULL,
  Expira DATETIME NOT NULL
);

-- Staff and devices.
CREATE TABLE Empleado (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(150) NOT NULL,
  Login VARCHAR(50) NULL UNIQUE,
  ExternalAccess TINYINT(1) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Dispositivo (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Clave VARCHAR(100) NOT NULL UNIQUE,
  Descripcion VARCHAR(150) NULL,
  Status INT NOT NULL DEFAULT 1
);

-- Geography, branches, regions, departments, positions, staff, VAT rates and ID types.
CREATE TABLE Pais (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Estado (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdPais INT UNSIGNED NOT NULL,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Ciudad (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdEstado INT UNSIGNED NOT NULL,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Region (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Sucursal (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdRegion INT UNSIGNED NOT NULL DEFAULT 0,
  IdCiudad INT UNSIGNED NOT NULL DEFAULT 0,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

-- (end of geography and staff)

-- Articles: brands, lines, extensions, characteristics, prices, price changes, freight, web data.

-- (end of articles)

-- Customers: company names, customers, wholesale customers and prospects, addresses.

CREATE TABLE RazonSocial (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(200) NOT NULL,
  Rfc VARCHAR(13) NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Cliente (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Tipo INT NOT NULL DEFAULT 1,
  Nombre VARCHAR(200) NOT NULL,
  Rfc VARCHAR(13) NULL,
  Telefono VARCHAR(30) NULL,
  Email VARCHAR(100) NULL,
  Celular VARCHAR(30) NULL,
  Status INT NOT NULL DEFAULT 1
);

-- The wholesale part of a customer (same Id as its Cliente row).
CREATE TABLE ClienteMayoreo (
  Id INT UNSIGNED NOT NULL PRIMARY KEY,
  Contacto VARCHAR(150) NULL,
  Prospecto TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE ClienteRazonSocial (
  IdCliente INT UNSIGNED NOT NULL,
  IdRazonSocial INT UNSIGNED NOT NULL,
  PRIMARY KEY (IdCliente, IdRazonSocial)
);

CREATE TABLE Direccion (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Calle VARCHAR(150) NULL,
  NumeroExterior VARCHAR(20) NULL,
  NumeroInterior VARCHAR(20) NULL,
  Colonia VARCHAR(100) NULL,
  CodigoPostal VARCHAR(10) NULL,
  IdCiudad INT UNSIGNED NOT NULL DEFAULT 0
);

-- The addresses of a customer and of a company name (Lugar: the address, its description and link status).
CREATE TABLE ClienteLugar (
  IdCliente INT UNSIGNED NOT NULL,
  IdDireccion INT UNSIGNED NOT NULL,
  Descripcion VARCHAR(100) NULL,
  Status INT NOT NULL DEFAULT 1,
  PRIMARY KEY (IdCliente, IdDireccion)
);

CREATE TABLE RazonSocialLugar (
  IdRazonSocial INT UNSIGNED NOT NULL,
  IdDireccion INT UNSIGNED NOT NULL,
  Descripcion VARCHAR(100) NULL,
  Status INT NOT NULL DEFAULT 1,
  PRIMARY KEY (IdRazonSocial, IdDireccion)
);

-- (end of customers)

-- Seed: the administrator (login admin, password nyx-admin), allowed from device NYX-DEV-0001.
INSERT INTO Empleado (Id, Nombre, Login, ExternalAccess, Status) VALUES (1, 'Administrador', 'admin', 0, 1);
INSERT INTO Dispositivo (Clave, Descripcion, Status) VALUES ('NYX-DEV-0001', 'Equipo de oficina', 1);
INSERT INTO Usuario (Login, Password) VALUES ('admin', 'AAECAwQFBgcICQoLDA0ODw==:3vboZnuCiqRzIkXhiinncdfi7I045whYu6Y4DNIyDh4=');
