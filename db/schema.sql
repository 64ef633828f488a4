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

CREATE TABLE Marca (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Caracteristica (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Linea (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Extension (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE LineaCaracteristica (
  IdLinea INT UNSIGNED NOT NULL,
  IdCaracteristica INT UNSIGNED NOT NULL,
  PRIMARY KEY (IdLinea, IdCaracteristica)
);

CREATE TABLE ExtensionCaracteristica (
  IdExtension INT UNSIGNED NOT NULL,
  IdCaracteristica INT UNSIGNED NOT NULL,
  PRIMARY KEY (IdExtension, IdCaracteristica)
);

CREATE TABLE Articulo (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdMarca INT UNSIGNED NOT NULL DEFAULT 0,
  IdLinea INT UNSIGNED NOT NULL DEFAULT 0,
  IdExtension INT UNSIGNED NOT NULL DEFAULT 0,
  IdProveedor INT UNSIGNED NOT NULL DEFAULT 0,
  Modelo VARCHAR(100) NULL,
  Descripcion VARCHAR(250) NOT NULL,
  Costo DECIMAL(14,2) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

-- The value an article gives a characteristic.
CREATE TABLE ArticuloCaracteristica (
  IdArticulo INT UNSIGNED NOT NULL,
  IdCaracteristica INT UNSIGNED NOT NULL,
  Valor VARCHAR(250) NULL,
  PRIMARY KEY (IdArticulo, IdCaracteristica)
);

-- The branches that carry an article.
CREATE TABLE ArticuloSucursal (
  IdArticulo INT UNSIGNED NOT NULL,
  IdSucursal INT UNSIGNED NOT NULL,
  PRIMARY KEY (IdArticulo, IdSucursal)
);

CREATE TABLE ArticuloWeb (
  Id INT UNSIGNED NOT NULL PRIMARY KEY,
  Descripcion TEXT NULL,
  Resumen TEXT NULL
);

CREATE TABLE Precio (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Tipo INT NOT NULL DEFAULT 1,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE ArticuloPrecio (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdArticulo INT UNSIGNED NOT NULL,
  IdRegion INT UNSIGNED NOT NULL,
  IdPrecio INT UNSIGNED NOT NULL,
  Importe DECIMAL(14,2) NOT NULL,
  Status INT NOT NULL DEFAULT 1,
  KEY (IdArticulo, IdRegion, IdPrecio)
);

CREATE TABLE CambioPrecio (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdArticulo INT UNSIGNED NOT NULL,
  IdRegion INT UNSIGNED NOT NULL,
  IdPrecio INT UNSIGNED NOT NULL,
  ImporteAnterior DECIMAL(14,2) NOT NULL DEFAULT 0,
  Importe DECIMAL(14,2) NOT NULL,
  Fecha DATETIME NOT NULL,
  IdEmpleado INT UNSIGNED NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

-- Articles placed in a group, such as a discount package or a policy (an article, or brand/line/extension).
CREATE TABLE Clasificacion (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdDescuento INT UNSIGNED NOT NULL DEFAULT 0,
  IdPolitica INT UNSIGNED NOT NULL DEFAULT 0,
  IdMarca INT UNSIGNED NOT NULL DEFAULT 0,
  IdLinea INT UNSIGNED NOT NULL DEFAULT 0,
  IdExtension INT UNSIGNED NOT NULL DEFAULT 0,
  IdArticulo INT UNSIGNED NOT NULL DEFAULT 0
);

CREATE TABLE Flete (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdOrigen INT UNSIGNED NOT NULL,
  IdDestino INT UNSIGNED NOT NULL,
  Importe DECIMAL(14,2) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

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

-- Suppliers, credit terms, payment periods, credit forms, credit policies and discounts.

CREATE TABLE Proveedor (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(200) NOT NULL,
  Rfc VARCHAR(13) NULL,
  Telefono VARCHAR(30) NULL,
  Email VARCHAR(100) NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Plazo (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Pagos INT UNSIGNED NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Periodo (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Dias INT UNSIGNED NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE FormaCredito (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Tipo INT NOT NULL DEFAULT 1,
  Intereses INT NOT NULL DEFAULT 0,
  Comision INT NOT NULL DEFAULT 0,
  FleteAparte INT NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE PoliticaCredito (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Tipo INT NOT NULL DEFAULT 1,
  Clase CHAR(1) NULL,
  IdPlazo INT UNSIGNED NOT NULL DEFAULT 0,
  IdPeriodo INT UNSIGNED NOT NULL DEFAULT 0,
  IdFormaCredito INT UNSIGNED NOT NULL DEFAULT 0,
  IdPrecio INT UNSIGNED NOT NULL DEFAULT 0,
  Fecha DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  Status INT NOT NULL DEFAULT 1
);

-- The suppliers, branches, customers and employees a policy is linked to.
CREATE TABLE PoliticaProveedor (
  IdPolitica INT UNSIGNED NOT NULL,
  IdProveedor INT UNSIGNED NOT NULL,
  PRIMARY KEY (IdPolitica, IdProveedor)
);

CREATE TABLE PoliticaSucursal (
  IdPolitica INT UNSIGNED NOT NULL,
  IdSucursal INT UNSIGNED NOT NULL,
  PRIMARY KEY (IdPolitica, IdSucursal)
);

CREATE TABLE PoliticaCliente (
  IdPolitica INT UNSIGNED NOT NULL,
  IdCliente INT UNSIGNED NOT NULL,
  PRIMARY KEY (IdPolitica, IdCliente)
);

CREATE TABLE PoliticaEmpleado (
  IdPolitica INT UNSIGNED NOT NULL,
  IdEmpleado INT UNSIGNED NOT NULL,
  PRIMARY KEY (IdPolitica, IdEmpleado)
);

-- Wallet tiers of a policy, one per lower limit.
CREATE TABLE Tabulador (
  IdPolitica INT UNSIGNED NOT NULL,
  LimiteInferior DECIMAL(14,2) NOT NULL,
  LimiteSuperior DECIMAL(14,2) NOT NULL DEFAULT 0,
  Porcentaje DECIMAL(5,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (IdPolitica, LimiteInferior)
);

CREATE TABLE Promocion (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdPolitica INT UNSIGNED NOT NULL,
  Descripcion VARCHAR(250) NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Descuento (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Descripcion VARCHAR(250) NOT NULL,
  IdPrecio INT UNSIGNED NOT NULL DEFAULT 0,
  Tipo INT NOT NULL DEFAULT 1,
  Modalidad INT NOT NULL DEFAULT 1,
  Valor DECIMAL(14,2) NOT NULL DEFAULT 0,
  FechaInicio DATETIME NOT NULL,
  FechaFinal DATETIME NOT NULL,
  Status INT NOT NULL DEFAULT 3
);

CREATE TABLE DescuentoSucursal (
  IdDescuento INT UNSIGNED NOT NULL,
  IdSucursal INT UNSIGNED NOT NULL,
  PRIMARY KEY (IdDescuento, IdSucursal)
);

-- The policies a discount applies to (IdPolitica 0: every policy of credit form IdFormaCredito).
CREATE TABLE ClasificacionPolitica (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdDescuento INT UNSIGNED NOT NULL,
  IdFormaCredito INT UNSIGNED NOT NULL DEFAULT 0,
  IdPolitica INT UNSIGNED NOT NULL DEFAULT 0
);

-- (end of policies)

-- Warehouses: physical, available and fiscal stock, entry-change reasons, special transfer requests.

CREATE TABLE ExistenciaFisica (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdArticulo INT UNSIGNED NOT NULL,
  IdSucursal INT UNSIGNED NOT NULL,
  IdReferencia INT UNSIGNED NOT NULL DEFAULT 0,
  Origen INT NOT NULL DEFAULT 0,
  IdOrigen INT UNSIGNED NOT NULL DEFAULT 0,
  Movimiento INT NOT NULL,
  Motivo INT NOT NULL DEFAULT 0,
  Descripcion VARCHAR(250) NULL,
  Procedencia VARCHAR(250) NULL,
  Cantidad INT UNSIGNED NOT NULL,
  Anterior INT UNSIGNED NOT NULL DEFAULT 0,
  Posterior INT UNSIGNED NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1,
  AplicadoPor INT UNSIGNED NOT NULL DEFAULT 0,
  Aplicado DATETIME NULL,
  Creado DATETIME NOT NULL,
  IdMotivoCambioEntrada INT UNSIGNED NOT NULL DEFAULT 0,
  IdSolicitudNotaCredito INT UNSIGNED NOT NULL DEFAULT 0,
  Observaciones VARCHAR(500) NULL,
  KEY (IdArticulo, IdSucursal)
);

CREATE TABLE SerieArticulo (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdExistenciaFisica INT UNSIGNED NOT NULL,
  Serie VARCHAR(100) NOT NULL,
  KEY (IdExistenciaFisica)
);

CREATE TABLE ExistenciaDisponible (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdArticulo INT UNSIGNED NOT NULL,
  IdSucursal INT UNSIGNED NOT NULL,
  Origen INT NOT NULL DEFAULT 0,
  IdOrigen INT UNSIGNED NOT NULL DEFAULT 0,
  Movimiento INT NOT NULL,
  Motivo INT NOT NULL DEFAULT 0,
  Cantidad INT UNSIGNED NOT NULL,
  Status INT NOT NULL DEFAULT 3,
  Creado DATETIME NOT NULL,
  KEY (IdArticulo, IdSucursal)
);

CREATE TABLE ExistenciaFiscal (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdArticulo INT UNSIGNED NOT NULL,
  Origen INT NOT NULL DEFAULT 0,
  IdOrigen INT UNSIGNED NOT NULL DEFAULT 0,
  Movimiento INT NOT NULL,
  Motivo INT NOT NULL DEFAULT 0,
  Cantidad INT UNSIGNED NOT NULL,
  Status INT NOT NULL DEFAULT 3,
  Creado DATETIME NOT NULL,
  KEY (IdArticulo)
);

CREATE TABLE MotivoCambioEntrada (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Movimiento INT NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

-- Requests to move a quantity of a special article from one branch to another (returned as DataSets).
CREATE TABLE PeticionEspecial (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdArticulo INT UNSIGNED NOT NULL,
  IdSucursalOrigen INT UNSIGNED NOT NULL,
  IdSucursalDestino INT UNSIGNED NOT NULL,
  Cantidad INT UNSIGNED NOT NULL,
  Fecha DATETIME NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

-- Credit-note requests to suppliers (extended by the supplier-CFDI module).
CREATE TABLE SolicitudNotaCredito (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdProveedor INT UNSIGNED NOT NULL DEFAULT 0,
  IdOrigen INT UNSIGNED NOT NULL DEFAULT 0,
  Fecha DATETIME NOT NULL,
  Origen INT NOT NULL DEFAULT 0,
  IdOrden INT UNSIGNED NOT NULL DEFAULT 0,
  FechaEntrega DATETIME NULL,
  Factura VARCHAR(50) NULL,
  Serie VARCHAR(25) NULL,
  Folio VARCHAR(40) NULL,
  Referencia VARCHAR(100) NULL,
  Observaciones VARCHAR(500) NULL,
  PorcentajeImpuesto DECIMAL(5,2) NOT NULL DEFAULT 0,
  Importe DECIMAL(14,2) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

-- (end of warehouses)

-- Sales: sales and their lines, deliveries, cancellations, authorizations, installations.

ALTER TABLE Sucursal
  ADD TipoVenta INT NOT NULL DEFAULT 0,
  ADD IdDireccionFacturacion INT UNSIGNED NOT NULL DEFAULT 0;

CREATE TABLE Venta (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Tipo INT NOT NULL,
  IdSucursal INT UNSIGNED NOT NULL,
  IdCliente INT UNSIGNED NOT NULL DEFAULT 0,
  NombreCliente VARCHAR(200) NULL,
  IdRazonSocial INT UNSIGNED NOT NULL DEFAULT 0,
  IdDireccion INT UNSIGNED NOT NULL DEFAULT 0,
  IdPolitica INT UNSIGNED NOT NULL,
  IdVendedor INT UNSIGNED NOT NULL DEFAULT 0,
  RegimenFiscal INT NOT NULL DEFAULT 0,
  FechaVenta DATETIME NOT NULL,
  Importe DECIMAL(14,2) NOT NULL DEFAULT 0,
  Facturada INT NOT NULL DEFAULT 2,
  Cobrada INT NOT NULL DEFAULT 2,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE DetalleVenta (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdVenta INT UNSIGNED NOT NULL,
  IdArticulo INT UNSIGNED NOT NULL,
  Descripcion VARCHAR(250) NULL,
  Cantidad INT UNSIGNED NOT NULL,
  Precio DECIMAL(14,2) NOT NULL,
  Importe DECIMAL(14,2) NOT NULL,
  Cancelados INT UNSIGNED NOT NULL DEFAULT 0,
  Entregados INT UNSIGNED NOT NULL DEFAULT 0,
  UNIQUE KEY (IdVenta, IdArticulo)
);

CREATE TABLE Entrega (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdVenta INT UNSIGNED NOT NULL,
  IdArticulo INT UNSIGNED NOT NULL,
  Cantidad INT UNSIGNED NOT NULL,
  Fecha DATETIME NOT NULL,
  IdExistenciaFisica INT UNSIGNED NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1,
  Origen INT NOT NULL DEFAULT 0,
  IdOrigen INT UNSIGNED NOT NULL DEFAULT 0,
  IdSucursal INT UNSIGNED NOT NULL DEFAULT 0,
  IdSucursalSolicita INT UNSIGNED NOT NULL DEFAULT 0,
  Tipo INT NOT NULL DEFAULT 0,
  Descripcion VARCHAR(250) NULL,
  KEY (IdVenta),
  KEY (Origen, IdOrigen)
);

CREATE TABLE Cancelacion (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdVenta INT UNSIGNED NOT NULL,
  Tipo INT NOT NULL DEFAULT 1,
  Fecha DATETIME NOT NULL,
  Status INT NOT NULL DEFAULT 1,
  mensaje VARCHAR(500) NULL
);

CREATE TABLE DetalleCancelacion (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdCancelacion INT UNSIGNED NOT NULL,
  IdArticulo INT UNSIGNED NOT NULL,
  Cantidad INT UNSIGNED NOT NULL,
  Precio_dacion DECIMAL(14,2) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1,
  KEY (IdCancelacion)
);

CREATE TABLE Autorizacion (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdVenta INT UNSIGNED NOT NULL,
  IdArticulo INT UNSIGNED NOT NULL,
  Tipo INT NOT NULL,
  Descripcion VARCHAR(250) NULL,
  Fecha DATETIME NOT NULL,
  Status INT NOT NULL DEFAULT 1,
  AutorizadoPor INT UNSIGNED NOT NULL DEFAULT 0,
  FechaAutorizacion DATETIME NULL,
  KEY (IdVenta)
);

CREATE TABLE Instalacion (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdProveedor INT UNSIGNED NOT NULL,
  Factura VARCHAR(50) NOT NULL,
  Fecha DATETIME NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE DetalleInstalacion (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdInstalacion INT UNSIGNED NOT NULL,
  IdVenta INT UNSIGNED NOT NULL,
  IdArticulo INT UNSIGNED NOT NULL,
  Cantidad INT UNSIGNED NOT NULL,
  Costo DECIMAL(14,2) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1,
  KEY (IdInstalacion),
  KEY (IdVenta, IdArticulo)
);

-- What sales read of later modules (extended by them): payments, vouchers and their stamps,
-- transport orders and what they carry, the lender's credits and cessions.
CREATE TABLE Pago (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdVenta INT UNSIGNED NOT NULL,
  IdMovimiento INT UNSIGNED NOT NULL DEFAULT 0,
  Tipo INT NOT NULL DEFAULT 1,
  IdMetodoPago INT UNSIGNED NOT NULL DEFAULT 0,
  Importe DECIMAL(14,2) NOT NULL,
  FechaPago DATETIME NOT NULL,
  FechaProgramada DATETIME NOT NULL,
  Status INT NOT NULL DEFAULT 1,
  ModificadoPor INT UNSIGNED NOT NULL DEFAULT 0,
  KEY (IdVenta)
);

CREATE TABLE Comprobante (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdVenta INT UNSIGNED NOT NULL DEFAULT 0,
  IdMovimiento INT UNSIGNED NOT NULL DEFAULT 0,
  IdRazonSocial INT UNSIGNED NOT NULL DEFAULT 0,
  IdDireccion INT UNSIGNED NOT NULL DEFAULT 0,
  Tipo INT NOT NULL,
  Origen INT NOT NULL DEFAULT 1,
  Serie VARCHAR(10) NULL,
  Folio INT UNSIGNED NOT NULL DEFAULT 0,
  RFC VARCHAR(13) NULL,
  Fecha DATETIME NOT NULL,
  Importe DECIMAL(14,2) NOT NULL DEFAULT 0,
  NombreXML VARCHAR(200) NULL,
  Status INT NOT NULL DEFAULT 0,
  KEY (IdVenta)
);

CREATE TABLE Timbre (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdComprobante INT UNSIGNED NOT NULL UNIQUE,
  UUID VARCHAR(36) NOT NULL,
  Fecha DATETIME NOT NULL,
  Status INT NOT NULL DEFAULT 1,
  CanceladoPor INT UNSIGNED NOT NULL DEFAULT 0
);

CREATE TABLE OrdenTransporte (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdSucursal INT UNSIGNED NOT NULL DEFAULT 0,
  IdVehiculo INT UNSIGNED NOT NULL DEFAULT 0,
  IdChofer INT UNSIGNED NOT NULL DEFAULT 0,
  KmInicial INT UNSIGNED NOT NULL DEFAULT 0,
  KmFinal INT UNSIGNED NOT NULL DEFAULT 0,
  FechaSalida DATETIME NULL,
  FechaRetorno DATETIME NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE EntregaOrden (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdOrdenTransporte INT UNSIGNED NOT NULL,
  IdEntrega INT UNSIGNED NOT NULL DEFAULT 0,
  Origen INT NOT NULL,
  IdOrigen INT UNSIGNED NOT NULL,
  IdArticulo INT UNSIGNED NOT NULL,
  Cantidad INT UNSIGNED NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE CesionCliente (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdVenta INT UNSIGNED NOT NULL,
  Saldo DECIMAL(14,2) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE DetalleCesion (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdVenta INT UNSIGNED NOT NULL,
  IdCliente INT UNSIGNED NOT NULL DEFAULT 0,
  NombreCliente VARCHAR(200) NULL,
  Operacion VARCHAR(50) NULL
);

-- Stand-ins (stubs/): the CFDI service's ledger of the UUIDs it stamped, the CrediErp service's prospects.
CREATE TABLE CfdiTimbre (
  UUID VARCHAR(36) NOT NULL PRIMARY KEY,
  Rfc VARCHAR(13) NOT NULL,
  Total DECIMAL(14,2) NOT NULL,
  Fecha DATETIME NOT NULL,
  Cancelado TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE CrediErpProspecto (
  nIdProspecto INT AUTO_INCREMENT PRIMARY KEY,
  sApellidoPaterno VARCHAR(60) NOT NULL,
  sApellidoMaterno VARCHAR(60) NULL,
  sPrimerNombre VARCHAR(60) NOT NULL,
  sSegundoNombre VARCHAR(60) NULL,
  sCalle VARCHAR(150) NULL,
  sColonia VARCHAR(100) NULL,
  sCP VARCHAR(10) NULL,
  sEstadoLug VARCHAR(60) NULL,
  sMunicipio VARCHAR(100) NULL,
  sNroInt VARCHAR(20) NULL,
  sNroExt VARCHAR(20) NULL,
  sEstado VARCHAR(60) NULL
);

-- (end of sales)

-- Cash desk: payment methods, banks, registers, till sessions, payments, balances, cheques, insurance, cash cut, counter-receipts.

-- (end of cash desk)

-- Customer vouchers (CFDI): vouchers, their lines and stamps.

-- (end of vouchers)

-- Distribution: postal codes, zones, vehicles, stock requests, transport orders.
-- (Transport orders, their deliveries and what they carry are in the sales section.)
CREATE TABLE CodigoPostal (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Codigo INT UNSIGNED NOT NULL,
  Colonia VARCHAR(100) NULL,
  IdCiudad INT UNSIGNED NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1,
  KEY (Codigo)
);

CREATE TABLE Zona (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Vehiculo (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Descripcion VARCHAR(100) NOT NULL,
  Placas VARCHAR(20) NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE Peticion (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdSucursal INT UNSIGNED NOT NULL,
  FechaSolicitud DATETIME NOT NULL,
  FechaRequerida DATETIME NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE DetallePeticion (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdPeticion INT UNSIGNED NOT NULL,
  IdArticulo INT UNSIGNED NOT NULL,
  Descripcion VARCHAR(250) NULL,
  Cantidad INT UNSIGNED NOT NULL,
  KEY (IdPeticion)
);

-- (end of distribution)

-- Purchases: purchase orders, purchases, supplier payments.

CREATE TABLE OrdenCompra (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdSucursal INT UNSIGNED NOT NULL DEFAULT 0,
  IdProveedor INT UNSIGNED NOT NULL DEFAULT 0,
  IdPolitica INT UNSIGNED NOT NULL DEFAULT 0,
  Tipo INT NOT NULL DEFAULT 1,
  Descripcion VARCHAR(250) NULL,
  PorcentajeImpuesto DECIMAL(5,2) NOT NULL DEFAULT 0,
  Importe DECIMAL(14,2) NOT NULL DEFAULT 0,
  Fecha DATETIME NOT NULL,
  FechaEntrega DATETIME NULL,
  ModificadoPor INT UNSIGNED NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE DetalleOrdenCompra (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdOrden INT UNSIGNED NOT NULL,
  IdArticulo INT UNSIGNED NOT NULL,
  Cantidad INT UNSIGNED NOT NULL,
  Costo DECIMAL(14,2) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1,
  KEY (IdOrden)
);

CREATE TABLE Compra (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdOrden INT UNSIGNED NOT NULL DEFAULT 0,
  IdSucursal INT UNSIGNED NOT NULL DEFAULT 0,
  IdProveedor INT UNSIGNED NOT NULL DEFAULT 0,
  IdPolitica INT UNSIGNED NOT NULL DEFAULT 0,
  IdComprobante INT UNSIGNED NOT NULL DEFAULT 0,
  Factura VARCHAR(50) NULL,
  Fecha DATETIME NOT NULL,
  FechaFactura DATETIME NULL,
  FechaEntrega DATETIME NULL,
  Descripcion VARCHAR(250) NULL,
  PorcentajeImpuesto DECIMAL(5,2) NOT NULL DEFAULT 0,
  Impuesto DECIMAL(14,2) NOT NULL DEFAULT 0,
  Importe DECIMAL(14,2) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE DetalleCompra (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdCompra INT UNSIGNED NOT NULL,
  IdArticulo INT UNSIGNED NOT NULL,
  Cantidad INT UNSIGNED NOT NULL,
  Costo DECIMAL(14,2) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1,
  KEY (IdCompra),
  KEY (IdArticulo)
);

CREATE TABLE PagoProveedor (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdCompra INT UNSIGNED NOT NULL,
  IdProveedor INT UNSIGNED NOT NULL DEFAULT 0,
  Importe DECIMAL(14,2) NOT NULL DEFAULT 0,
  FechaProgramada DATETIME NOT NULL,
  FechaPago DATETIME NULL,
  FechaCancelacion DATETIME NULL,
  IdMetodoPago INT UNSIGNED NOT NULL DEFAULT 0,
  IdCheque INT UNSIGNED NOT NULL DEFAULT 0,
  IdNota INT UNSIGNED NOT NULL DEFAULT 0,
  IdSolicitud INT UNSIGNED NOT NULL DEFAULT 0,
  IdDetalleSolicitud INT UNSIGNED NOT NULL DEFAULT 0,
  Prioridad INT NOT NULL DEFAULT 0,
  Observaciones VARCHAR(500) NULL,
  Tipo INT NOT NULL DEFAULT 1,
  Status INT NOT NULL DEFAULT 1,
  KEY (IdCompra)
);

CREATE TABLE ChequeProveedor (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdProveedor INT UNSIGNED NOT NULL DEFAULT 0,
  Folio VARCHAR(50) NOT NULL,
  Cuenta VARCHAR(50) NULL,
  Banco VARCHAR(100) NULL,
  Fecha DATETIME NOT NULL,
  Importe DECIMAL(14,2) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 2
);

-- Payment methods (extended by the cash-desk module).
CREATE TABLE MetodoPago (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  Nombre VARCHAR(100) NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

-- (end of purchases)

-- Supplier CFDIs and credit-note requests.

CREATE TABLE ComprobanteProveedor (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdCompra INT UNSIGNED NOT NULL DEFAULT 0,
  IdProveedor INT UNSIGNED NOT NULL DEFAULT 0,
  Emisor VARCHAR(13) NULL,
  Fecha DATETIME NOT NULL,
  Serie VARCHAR(25) NULL,
  Folio VARCHAR(40) NULL,
  UUID VARCHAR(36) NULL,
  Relacionado VARCHAR(36) NULL,
  Moneda VARCHAR(3) NULL,
  Version VARCHAR(5) NULL,
  Total DECIMAL(14,2) NOT NULL DEFAULT 0,
  Tipo INT NOT NULL DEFAULT 1,
  Status INT NOT NULL DEFAULT 1,
  KEY (IdCompra)
);

CREATE TABLE SolicitudNCDetalle (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdSolicitud INT UNSIGNED NOT NULL,
  IdCompra INT UNSIGNED NOT NULL DEFAULT 0,
  Desglose VARCHAR(100) NULL,
  Referencia VARCHAR(100) NULL,
  Importe DECIMAL(14,2) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1,
  KEY (IdSolicitud)
);

-- The part of a supplier CFDI applied to a credit-note request.
CREATE TABLE SolicitudCFDI (
  Id INT UNSIGNED AUTO_INCREMENT PRIMARY KEY,
  IdSolicitud INT UNSIGNED NOT NULL,
  IdComprobante INT UNSIGNED NOT NULL,
  Importe DECIMAL(14,2) NOT NULL DEFAULT 0,
  KEY (IdSolicitud),
  KEY (IdComprobante)
);

-- (end of supplier CFDIs)

-- Lender credits: credits, counter-receipts, cessions, balances, paper archive.

-- (end of lender credits)

-- Technical service and expenses.

-- (end of service and expenses)

-- Seed: the administrator (login admin, password nyx-admin), allowed from device NYX-DEV-0001.
INSERT INTO Empleado (Id, Nombre, Login, ExternalAccess, Status) VALUES (1, 'Administrador', 'admin', 0, 1);
INSERT INTO Dispositivo (Clave, Descripcion, Status) VALUES ('NYX-DEV-0001', 'Equipo de oficina', 1);
INSERT INTO Usuario (Login, Password) VALUES ('admin', 'AAECAwQFBgcICQoLDA0ODw==:3vboZnuCiqRzIkXhiinncdfi7I045whYu6Y4DNIyDh4=');
