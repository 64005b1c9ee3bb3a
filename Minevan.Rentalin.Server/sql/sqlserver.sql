-- Minevan Rentalin server: metadata database for SQL Server (DBVendor=SQLSERVER), the same tables and rows as
-- postgresql.sql. Ids are int (MAX(id)+1), text columns nvarchar(max) NOT NULL; "user" is quoted (QUOTED_IDENTIFIER
-- is on for the server's connections). The server reads DBServerName, DBPort (1433) or DBInstance, DBName,
-- DBIntegratedSecurity (false: DBUserName and DBPassword are used), DBTimeOut.
-- Load:  sqlcmd -S 127.0.0.1,1433 -U minevan -P minevan -Q "CREATE DATABASE minevan" && sqlcmd -S 127.0.0.1,1433 -U minevan -P minevan -d minevan -i Minevan.Rentalin.Server/sql/sqlserver.sql

CREATE TABLE "user" (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  password nvarchar(max) NOT NULL DEFAULT '', firstname nvarchar(max) NOT NULL DEFAULT '', lastname nvarchar(max) NOT NULL DEFAULT '',
  email nvarchar(max) NOT NULL DEFAULT '', userroleid int NOT NULL DEFAULT 0, userstate varchar(64) NOT NULL DEFAULT ''
);

CREATE TABLE userrole (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  level int NOT NULL DEFAULT 0
);

CREATE TABLE userrolepermission (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  userrolepermissiongroupid int NOT NULL DEFAULT 0, allowed int NOT NULL DEFAULT 0,
  userroleid int NOT NULL DEFAULT 0, permissionid int NOT NULL DEFAULT 0
);

CREATE TABLE userrolepermissiongroup (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  userrolepermissionid int NOT NULL DEFAULT 0
);

CREATE TABLE permission (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  userrolepermissiongroupid int NOT NULL DEFAULT 0
);

CREATE TABLE folder (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  parentfolderid int NOT NULL DEFAULT 0, type varchar(64) NOT NULL DEFAULT '',
  accesslevel varchar(64) NOT NULL DEFAULT '', code nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE reportbook (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  folderid int NOT NULL DEFAULT 0, defaultreportid int NOT NULL DEFAULT 0, reportstyle varchar(64) NOT NULL DEFAULT '',
  publicationdate int NOT NULL DEFAULT 0, publicationtime int NOT NULL DEFAULT 0, parameters nvarchar(max) NOT NULL DEFAULT '',
  accesslevel varchar(64) NOT NULL DEFAULT '', code nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE report (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  reportbookid int NOT NULL DEFAULT 0, datasourcetype varchar(64) NOT NULL DEFAULT '', datasourceid int NOT NULL DEFAULT 0,
  datasourcereportid int NOT NULL DEFAULT 0, positionleft int NOT NULL DEFAULT 0, positiontop int NOT NULL DEFAULT 0,
  width int NOT NULL DEFAULT 0, height int NOT NULL DEFAULT 0, dockposition varchar(64) NOT NULL DEFAULT '',
  type varchar(64) NOT NULL DEFAULT '', owcxmldata nvarchar(max) NOT NULL DEFAULT '', accesslevel varchar(64) NOT NULL DEFAULT '',
  code nvarchar(max) NOT NULL DEFAULT '', autoupdate int NOT NULL DEFAULT 0, useinternalformat int NOT NULL DEFAULT 1,
  factsformat nvarchar(max) NOT NULL DEFAULT '', parameters nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE reportparameter (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  reportid int NOT NULL DEFAULT 0, value nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE repository (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  username nvarchar(max) NOT NULL DEFAULT '', userpassword nvarchar(max) NOT NULL DEFAULT '', server nvarchar(max) NOT NULL DEFAULT '',
  dbname nvarchar(max) NOT NULL DEFAULT '', type varchar(64) NOT NULL DEFAULT '', port nvarchar(max) NOT NULL DEFAULT '',
  timeout int NOT NULL DEFAULT 0, folderid int NOT NULL DEFAULT 0
);

CREATE TABLE datasource (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  folderid int NOT NULL DEFAULT 0, dbname nvarchar(max) NOT NULL DEFAULT '', dbcatalog nvarchar(max) NOT NULL DEFAULT '',
  dbusername nvarchar(max) NOT NULL DEFAULT '', dbuserpassword nvarchar(max) NOT NULL DEFAULT '', dbpassword nvarchar(max) NOT NULL DEFAULT '',
  dbipaddress nvarchar(max) NOT NULL DEFAULT '', dbport int NOT NULL DEFAULT 0, dbtimeout int NOT NULL DEFAULT 0,
  dbtype varchar(64) NOT NULL DEFAULT '', dbdbms varchar(64) NOT NULL DEFAULT '',
  cscommandtext nvarchar(max) NOT NULL DEFAULT '', csdatamember nvarchar(max) NOT NULL DEFAULT '', csconnectionstring nvarchar(max) NOT NULL DEFAULT '',
  csprovider nvarchar(max) NOT NULL DEFAULT '', csiswinauth int NOT NULL DEFAULT 0, csisuseconnectionstring int NOT NULL DEFAULT 0,
  cubeid int NOT NULL DEFAULT 0,
  dbconnectionstring nvarchar(max) NOT NULL DEFAULT ''   -- read and rewritten by ServerFirstTime only
);

CREATE TABLE datamart (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  folderid int NOT NULL DEFAULT 0, targetrepositoryid int NOT NULL DEFAULT 0, type varchar(64) NOT NULL DEFAULT '',
  canbemodified int NOT NULL DEFAULT 0, lastdatamartupdatedate int NOT NULL DEFAULT 0,
  lastdatamartupdatetime int NOT NULL DEFAULT 0, code nvarchar(max) NOT NULL DEFAULT '',
  sourcerepositoryids nvarchar(max) NOT NULL DEFAULT '', parameters nvarchar(max) NOT NULL DEFAULT ''
);

-- Tables of a data mart that remote ETL sends (SgSrvDataMartAction.ExecuteRetrieveUpdates); no model.
CREATE TABLE datamarttable (
  datamartid int NOT NULL DEFAULT 0, datamarttablename nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE datamartparameter (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  datamartid int NOT NULL DEFAULT 0, value nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE cube (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  datamartid int NOT NULL DEFAULT 0, datasourceid int NOT NULL DEFAULT 0, location nvarchar(max) NOT NULL DEFAULT '',
  createcubestatement nvarchar(max) NOT NULL DEFAULT '', insertintostatement nvarchar(max) NOT NULL DEFAULT '',
  selectefromstatement nvarchar(max) NOT NULL DEFAULT '', cubename nvarchar(max) NOT NULL DEFAULT '', cubecreated int NOT NULL DEFAULT 0,
  crc nvarchar(max) NOT NULL DEFAULT '', cubestate varchar(64) NOT NULL DEFAULT '', cubelocalstate varchar(64) NOT NULL DEFAULT '',
  parameters nvarchar(max) NOT NULL DEFAULT '', dimensions nvarchar(max) NOT NULL DEFAULT '', facts nvarchar(max) NOT NULL DEFAULT '',
  sourcereports nvarchar(max) NOT NULL DEFAULT '', code nvarchar(max) NOT NULL DEFAULT '', suggestions nvarchar(max) NOT NULL DEFAULT '',
  warnings nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE cubeparameter (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  cubeid int NOT NULL DEFAULT 0, value nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE searchterm (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  term nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE cubesearchterm (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  cubeid int NOT NULL DEFAULT 0, "dimension" nvarchar(max) NOT NULL DEFAULT '', "level" nvarchar(max) NOT NULL DEFAULT '',
  searchtermid int NOT NULL DEFAULT 0
);

CREATE TABLE job (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  scheduleid int NOT NULL DEFAULT 0, datamartid int NOT NULL DEFAULT 0, starttime int NOT NULL DEFAULT 0,
  startdate int NOT NULL DEFAULT 0, scheduletype varchar(64) NOT NULL DEFAULT '',
  frequencytype varchar(64) NOT NULL DEFAULT '', frequency int NOT NULL DEFAULT 0, days nvarchar(max) NOT NULL DEFAULT '',
  months nvarchar(max) NOT NULL DEFAULT '', monthlyday nvarchar(max) NOT NULL DEFAULT '', state varchar(64) NOT NULL DEFAULT ''
);

CREATE TABLE task (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  jobid int NOT NULL DEFAULT 0, type varchar(64) NOT NULL DEFAULT '', executionorder int NOT NULL DEFAULT 0,
  state varchar(64) NOT NULL DEFAULT '', parameters nvarchar(max) NOT NULL DEFAULT '', dependson nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE taskhistory (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  taskid int NOT NULL DEFAULT 0, taskstate varchar(64) NOT NULL DEFAULT '', message nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE history (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0
);

CREATE TABLE license (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  licensecreationdate int NOT NULL DEFAULT 0, licenseexpirationdate int NOT NULL DEFAULT 0,
  maximumuserscreated int NOT NULL DEFAULT 0, maximumusersessions int NOT NULL DEFAULT 0,
  licensetype varchar(64) NOT NULL DEFAULT '', checksum nvarchar(max) NOT NULL DEFAULT '', companyname nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE tool (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  type varchar(64) NOT NULL DEFAULT '', datasourcesid nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE toolfile (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  toolid int NOT NULL DEFAULT 0, filepath nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE toolproject (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  toolid int NOT NULL DEFAULT 0
);

CREATE TABLE toolprojectfile (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  toolprojectid int NOT NULL DEFAULT 0, filepath nvarchar(max) NOT NULL DEFAULT '', currentuserid int NOT NULL DEFAULT 0,
  localfilepath nvarchar(max) NOT NULL DEFAULT ''
);

CREATE TABLE toolprojectfilemodification (
  id int PRIMARY KEY, name nvarchar(max) NOT NULL DEFAULT '', description nvarchar(max) NOT NULL DEFAULT '',
  creationuserid int NOT NULL DEFAULT 0, creationdate int NOT NULL DEFAULT 0, creationtime int NOT NULL DEFAULT 0,
  lastchangedate int NOT NULL DEFAULT 0, lastchangetime int NOT NULL DEFAULT 0,
  toolprojectid int NOT NULL DEFAULT 0, userid int NOT NULL DEFAULT 0, status nvarchar(max) NOT NULL DEFAULT '',
  toolprojectfileid int NOT NULL DEFAULT 0
);

-- Rows needed to start and log in: one role and user 1 (the single-user login path uses user 1).
-- The server keeps no password check; the client compares the MD5 of the typed password: 'admin'.
INSERT INTO userrole (id, name, description, creationuserid, creationdate, creationtime, lastchangedate, lastchangetime, level)
VALUES (1, 'Administrador', 'Administrador del sistema', 1, 20000101, 120000, 20000101, 120000, 0);

INSERT INTO "user" (id, name, description, creationuserid, creationdate, creationtime, lastchangedate, lastchangetime,
                    password, firstname, lastname, email, userroleid, userstate)
VALUES (1, 'admin', '', 1, 20000101, 120000, 20000101, 120000,
        LOWER(CONVERT(varchar(32), HASHBYTES('MD5', 'admin'), 2)), 'admin', '', '', 1, 'Activo');

-- The permissions the client's role screens list (ids of SgClUserRolePermissionManager.Permission, groups of its
-- PERMISSION_GROUP_* constants); the administrator's role holds them all.
INSERT INTO permission (id, name, description, creationuserid, creationdate, creationtime, lastchangedate, lastchangetime, userrolepermissiongroupid)
VALUES
  (1, 'Crear libro de informes', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (2, 'Publicar libro de informes', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (3, 'Propiedades de libro de informes', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (4, 'Abrir libro de informes', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (5, 'Crear informe', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (6, 'Eliminar informe', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (7, 'Propiedades de informe', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (8, 'Crear carpeta de libros', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (9, 'Cerrar informe', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (10, 'Copiar a informe privado', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (11, 'Propiedades de carpeta de libros', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (12, 'Eliminar libro de informes', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (13, 'Eliminar carpeta de libros', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (14, 'Abrir informe', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (15, 'Guardar libro de informes', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (16, 'Guardar informe', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (17, 'Nuevo origen de datos', '', 1, 20000101, 120000, 20000101, 120000, 2),
  (18, 'Propiedades de origen de datos', '', 1, 20000101, 120000, 20000101, 120000, 2),
  (19, 'Nueva carpeta de orígenes de datos', '', 1, 20000101, 120000, 20000101, 120000, 2),
  (20, 'Eliminar carpeta de orígenes de datos', '', 1, 20000101, 120000, 20000101, 120000, 2),
  (21, 'Propiedades de carpeta de orígenes de datos', '', 1, 20000101, 120000, 20000101, 120000, 2),
  (22, 'Eliminar origen de datos', '', 1, 20000101, 120000, 20000101, 120000, 2),
  (23, 'Nuevo proyecto', '', 1, 20000101, 120000, 20000101, 120000, 3),
  (24, 'Abrir archivo', '', 1, 20000101, 120000, 20000101, 120000, 3),
  (25, 'Apropiar archivo', '', 1, 20000101, 120000, 20000101, 120000, 3),
  (26, 'Publicar archivo', '', 1, 20000101, 120000, 20000101, 120000, 3),
  (27, 'Propiedades de archivo', '', 1, 20000101, 120000, 20000101, 120000, 3),
  (28, 'Nuevo repositorio', '', 1, 20000101, 120000, 20000101, 120000, 5),
  (29, 'Eliminar repositorio', '', 1, 20000101, 120000, 20000101, 120000, 5),
  (30, 'Propiedades de repositorio', '', 1, 20000101, 120000, 20000101, 120000, 5),
  (31, 'Nueva carpeta de repositorios', '', 1, 20000101, 120000, 20000101, 120000, 5),
  (32, 'Eliminar carpeta de repositorios', '', 1, 20000101, 120000, 20000101, 120000, 5),
  (33, 'Propiedades de carpeta de repositorios', '', 1, 20000101, 120000, 20000101, 120000, 5),
  (34, 'Nuevo data mart', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (35, 'Eliminar data mart', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (36, 'Propiedades de data mart', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (37, 'Nueva carpeta de data marts', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (38, 'Eliminar carpeta de data marts', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (39, 'Propiedades de carpeta de data marts', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (40, 'Nuevo trabajo', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (41, 'Propiedades de trabajo', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (42, 'Nueva tarea', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (43, 'Eliminar tarea', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (44, 'Propiedades de tarea', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (45, 'Nuevo cubo', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (46, 'Eliminar cubo', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (47, 'Propiedades de cubo', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (48, 'Nuevo usuario', '', 1, 20000101, 120000, 20000101, 120000, 4),
  (49, 'Eliminar usuario', '', 1, 20000101, 120000, 20000101, 120000, 4),
  (50, 'Propiedades de usuario', '', 1, 20000101, 120000, 20000101, 120000, 4),
  (51, 'Nuevo rol', '', 1, 20000101, 120000, 20000101, 120000, 4),
  (52, 'Eliminar rol', '', 1, 20000101, 120000, 20000101, 120000, 4),
  (53, 'Propiedades de rol', '', 1, 20000101, 120000, 20000101, 120000, 4),
  (54, 'Nueva herramienta', '', 1, 20000101, 120000, 20000101, 120000, 3),
  (55, 'Propiedades de herramienta', '', 1, 20000101, 120000, 20000101, 120000, 3),
  (56, 'Ejecutar trabajo ahora', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (57, 'Ejecutar tarea ahora', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (58, 'Subir licencia', '', 1, 20000101, 120000, 20000101, 120000, 4),
  (59, 'Eliminar trabajo', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (60, 'Histórico de tareas', '', 1, 20000101, 120000, 20000101, 120000, 6),
  (61, 'Descarga de cubos', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (62, 'Exportar libro de informes', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (63, 'Importar libro de informes', '', 1, 20000101, 120000, 20000101, 120000, 1),
  (64, 'Importar informe sin conexión', '', 1, 20000101, 120000, 20000101, 120000, 1);

INSERT INTO userrolepermission (id, name, description, creationuserid, creationdate, creationtime, lastchangedate, lastchangetime,
                                userrolepermissiongroupid, allowed, userroleid, permissionid)
SELECT id, name, '', 1, 20000101, 120000, 20000101, 120000, userrolepermissiongroupid, 1, 1, id FROM permission;
