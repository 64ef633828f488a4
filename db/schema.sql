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
  Grupo INT UNSIGNED NOT NULL DEFAULT 0,
  Servicios TINYINT(1) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Localidad (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdCiudad INT UNSIGNED NOT NULL,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

-- Branches assigned to employees.
CREATE TABLE SucursalPersonal (
  IdSucursal INT UNSIGNED NOT NULL,
  IdPersonal INT UNSIGNED NOT NULL,
  Predeterminada TINYINT(1) NOT NULL DEFAULT 0,
  PRIMARY KEY (IdPersonal, IdSucursal)
);

CREATE TABLE Departamento (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Puesto (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

ALTER TABLE Empleado
  ADD IdDepartamento INT UNSIGNED NOT NULL DEFAULT 0,
  ADD IdPuesto INT UNSIGNED NOT NULL DEFAULT 0,
  ADD AutorizaGasto TINYINT(1) NOT NULL DEFAULT 0;

CREATE TABLE Asistencia (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdEmpleado INT UNSIGNED NOT NULL,
  Entrada DATETIME NOT NULL,
  Salida DATETIME NULL,
  Motivo INT NOT NULL DEFAULT 0,
  ObservacionesEntrada VARCHAR(500) NULL,
  ObservacionesSalida VARCHAR(500) NULL
);

CREATE TABLE IVA (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Porcentaje DECIMAL(5,2) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Tipodeidentificacion (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

-- Article categories (BMAlmacenes.Obtenercategorias).
CREATE TABLE Categoria (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

-- (end of geography and staff)

-- Articles: brands, lines, extensions, characteristics, prices, price changes, freight, web data.

-- (end of articles)

-- Customers: company names, customers, wholesale customers and prospects, addresses.

-- (end of customers)

-- Seed: the administrator (login admin, password nyx-admin), allowed from device NYX-DEV-0001.
INSERT INTO Empleado (Id, Nombre, Login, ExternalAccess, Status) VALUES (1, 'Administrador', 'admin', 0, 1);
INSERT INTO Dispositivo (Clave, Descripcion, Status) VALUES ('NYX-DEV-0001', 'Equipo de oficina', 1);
INSERT INTO Usuario (Login, Password) VALUES ('admin', 'AAECAwQFBgcICQoLDA0ODw==:3vboZnuCiqRzIkXhiinncdfi7I045whYu6Y4DNIyDh4=');
