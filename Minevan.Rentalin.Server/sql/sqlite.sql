-- Minevan Rentalin server: metadata database for SQLite (DBVendor=SQLITE, DBName = the database file), the same
-- tables and rows as postgresql.sql. Integer columns are declared INT so that Mono.Data.Sqlite reads them as Int32
-- (the models cast with (int)); text columns NOT NULL.
-- Load:  sqlite3 /path/minevan.db < Minevan.Rentalin.Server/sql/sqlite.sql  (or run the file through any SQLite connection)

CREATE TABLE "user" (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  password text NOT NULL DEFAULT '', firstname text NOT NULL DEFAULT '', lastname text NOT NULL DEFAULT '',
  email text NOT NULL DEFAULT '', userroleid INT NOT NULL DEFAULT 0, userstate varchar(64) NOT NULL DEFAULT ''
);

CREATE TABLE userrole (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  level INT NOT NULL DEFAULT 0
);

CREATE TABLE userrolepermission (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  userrolepermissiongroupid INT NOT NULL DEFAULT 0, allowed INT NOT NULL DEFAULT 0,
  userroleid INT NOT NULL DEFAULT 0, permissionid INT NOT NULL DEFAULT 0
);

CREATE TABLE userrolepermissiongroup (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  userrolepermissionid INT NOT NULL DEFAULT 0
);

CREATE TABLE permission (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  userrolepermissiongroupid INT NOT NULL DEFAULT 0
);

CREATE TABLE folder (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  parentfolderid INT NOT NULL DEFAULT 0, type varchar(64) NOT NULL DEFAULT '',
  accesslevel varchar(64) NOT NULL DEFAULT '', code text NOT NULL DEFAULT ''
);

CREATE TABLE reportbook (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  folderid INT NOT NULL DEFAULT 0, defaultreportid INT NOT NULL DEFAULT 0, reportstyle varchar(64) NOT NULL DEFAULT '',
  publicationdate INT NOT NULL DEFAULT 0, publicationtime INT NOT NULL DEFAULT 0, parameters text NOT NULL DEFAULT '',
  accesslevel varchar(64) NOT NULL DEFAULT '', code text NOT NULL DEFAULT ''
);

CREATE TABLE report (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  reportbookid INT NOT NULL DEFAULT 0, datasourcetype varchar(64) NOT NULL DEFAULT '', datasourceid INT NOT NULL DEFAULT 0,
  datasourcereportid INT NOT NULL DEFAULT 0, positionleft INT NOT NULL DEFAULT 0, positiontop INT NOT NULL DEFAULT 0,
  width INT NOT NULL DEFAULT 0, height INT NOT NULL DEFAULT 0, dockposition varchar(64) NOT NULL DEFAULT '',
  type varchar(64) NOT NULL DEFAULT '', owcxmldata text NOT NULL DEFAULT '', accesslevel varchar(64) NOT NULL DEFAULT '',
  code text NOT NULL DEFAULT '', autoupdate INT NOT NULL DEFAULT 0, useinternalformat INT NOT NULL DEFAULT 1,
  factsformat text NOT NULL DEFAULT '', parameters text NOT NULL DEFAULT ''
);

CREATE TABLE reportparameter (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  reportid INT NOT NULL DEFAULT 0, value text NOT NULL DEFAULT ''
);

CREATE TABLE repository (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  username text NOT NULL DEFAULT '', userpassword text NOT NULL DEFAULT '', server text NOT NULL DEFAULT '',
  dbname text NOT NULL DEFAULT '', type varchar(64) NOT NULL DEFAULT '', port text NOT NULL DEFAULT '',
  timeout INT NOT NULL DEFAULT 0, folderid INT NOT NULL DEFAULT 0
);

CREATE TABLE datasource (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  folderid INT NOT NULL DEFAULT 0, dbname text NOT NULL DEFAULT '', dbcatalog text NOT NULL DEFAULT '',
  dbusername text NOT NULL DEFAULT '', dbuserpassword text NOT NULL DEFAULT '', dbpassword text NOT NULL DEFAULT '',
  dbipaddress text NOT NULL DEFAULT '', dbport INT NOT NULL DEFAULT 0, dbtimeout INT NOT NULL DEFAULT 0,
  dbtype varchar(64) NOT NULL DEFAULT '', dbdbms varchar(64) NOT NULL DEFAULT '',
  cscommandtext text NOT NULL DEFAULT '', csdatamember text NOT NULL DEFAULT '', csconnectionstring text NOT NULL DEFAULT '',
  csprovider text NOT NULL DEFAULT '', csiswinauth INT NOT NULL DEFAULT 0, csisuseconnectionstring INT NOT NULL DEFAULT 0,
  cubeid INT NOT NULL DEFAULT 0,
  dbconnectionstring text NOT NULL DEFAULT ''   -- read and rewritten by ServerFirstTime only
);

CREATE TABLE datamart (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  folderid INT NOT NULL DEFAULT 0, targetrepositoryid INT NOT NULL DEFAULT 0, type varchar(64) NOT NULL DEFAULT '',
  canbemodified INT NOT NULL DEFAULT 0, lastdatamartupdatedate INT NOT NULL DEFAULT 0,
  lastdatamartupdatetime INT NOT NULL DEFAULT 0, code text NOT NULL DEFAULT '',
  sourcerepositoryids text NOT NULL DEFAULT '', parameters text NOT NULL DEFAULT ''
);

-- Tables of a data mart that remote ETL sends (SgSrvDataMartAction.ExecuteRetrieveUpdates); no model.
CREATE TABLE datamarttable (
  datamartid INT NOT NULL DEFAULT 0, datamarttablename text NOT NULL DEFAULT ''
);

CREATE TABLE datamartparameter (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  datamartid INT NOT NULL DEFAULT 0, value text NOT NULL DEFAULT ''
);

CREATE TABLE cube (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  datamartid INT NOT NULL DEFAULT 0, datasourceid INT NOT NULL DEFAULT 0, location text NOT NULL DEFAULT '',
  createcubestatement text NOT NULL DEFAULT '', insertintostatement text NOT NULL DEFAULT '',
  selectefromstatement text NOT NULL DEFAULT '', cubename text NOT NULL DEFAULT '', cubecreated INT NOT NULL DEFAULT 0,
  crc text NOT NULL DEFAULT '', cubestate varchar(64) NOT NULL DEFAULT '', cubelocalstate varchar(64) NOT NULL DEFAULT '',
  parameters text NOT NULL DEFAULT '', dimensions text NOT NULL DEFAULT '', facts text NOT NULL DEFAULT '',
  sourcereports text NOT NULL DEFAULT '', code text NOT NULL DEFAULT '', suggestions text NOT NULL DEFAULT '',
  warnings text NOT NULL DEFAULT ''
);

CREATE TABLE cubeparameter (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  cubeid INT NOT NULL DEFAULT 0, value text NOT NULL DEFAULT ''
);

CREATE TABLE searchterm (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  term text NOT NULL DEFAULT ''
);

CREATE TABLE cubesearchterm (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  cubeid INT NOT NULL DEFAULT 0, "dimension" text NOT NULL DEFAULT '', "level" text NOT NULL DEFAULT '',
  searchtermid INT NOT NULL DEFAULT 0
);

CREATE TABLE job (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  scheduleid INT NOT NULL DEFAULT 0, datamartid INT NOT NULL DEFAULT 0, starttime INT NOT NULL DEFAULT 0,
  startdate INT NOT NULL DEFAULT 0, scheduletype varchar(64) NOT NULL DEFAULT '',
  frequencytype varchar(64) NOT NULL DEFAULT '', frequency INT NOT NULL DEFAULT 0, days text NOT NULL DEFAULT '',
  months text NOT NULL DEFAULT '', monthlyday text NOT NULL DEFAULT '', state varchar(64) NOT NULL DEFAULT ''
);

CREATE TABLE task (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  jobid INT NOT NULL DEFAULT 0, type varchar(64) NOT NULL DEFAULT '', executionorder INT NOT NULL DEFAULT 0,
  state varchar(64) NOT NULL DEFAULT '', parameters text NOT NULL DEFAULT '', dependson text NOT NULL DEFAULT ''
);

CREATE TABLE taskhistory (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  taskid INT NOT NULL DEFAULT 0, taskstate varchar(64) NOT NULL DEFAULT '', message text NOT NULL DEFAULT ''
);

CREATE TABLE history (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0
);

CREATE TABLE license (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  licensecreationdate INT NOT NULL DEFAULT 0, licenseexpirationdate INT NOT NULL DEFAULT 0,
  maximumuserscreated INT NOT NULL DEFAULT 0, maximumusersessions INT NOT NULL DEFAULT 0,
  licensetype varchar(64) NOT NULL DEFAULT '', checksum text NOT NULL DEFAULT '', companyname text NOT NULL DEFAULT ''
);

CREATE TABLE tool (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  type varchar(64) NOT NULL DEFAULT '', datasourcesid text NOT NULL DEFAULT ''
);

CREATE TABLE toolfile (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  toolid INT NOT NULL DEFAULT 0, filepath text NOT NULL DEFAULT ''
);

CREATE TABLE toolproject (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  toolid INT NOT NULL DEFAULT 0
);

CREATE TABLE toolprojectfile (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  toolprojectid INT NOT NULL DEFAULT 0, filepath text NOT NULL DEFAULT '', currentuserid INT NOT NULL DEFAULT 0,
  localfilepath text NOT NULL DEFAULT ''
);

CREATE TABLE toolprojectfilemodification (
  id INT PRIMARY KEY, name text NOT NULL DEFAULT '', description text NOT NULL DEFAULT '',
  creationuserid INT NOT NULL DEFAULT 0, creationdate INT NOT NULL DEFAULT 0, creationtime INT NOT NULL DEFAULT 0,
  lastchangedate INT NOT NULL DEFAULT 0, lastchangetime INT NOT NULL DEFAULT 0,
  toolprojectid INT NOT NULL DEFAULT 0, userid INT NOT NULL DEFAULT 0, status text NOT NULL DEFAULT '',
  toolprojectfileid INT NOT NULL DEFAULT 0
);

-- Rows needed to start and log in: one role and user 1 (the single-user login path uses user 1).
-- The server keeps no password check; the client compares the MD5 of the typed password: 'admin'.
INSERT INTO userrole (id, name, description, creationuserid, creationdate, creationtime, lastchangedate, lastchangetime, level)
VALUES (1, 'Administrador', 'Administrador del sistema', 1, 20000101, 120000, 20000101, 120000, 0);

INSERT INTO "user" (id, name, description, creationuserid, creationdate, creationtime, lastchangedate, lastchangetime,
                    password, firstname, lastname, email, userroleid, userstate)
VALUES (1, 'admin', '', 1, 20000101, 120000, 20000101, 120000,
        '21232f297a57a5a743894a0e4a801fc3', 'admin', '', '', 1, 'Activo');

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
