-- Schema of the SQLite database behind EfDbContext (run by EfDbContext.CreateDatabase).
-- Table names are the DbSet names. Guids are upper-case TEXT (as EF Core 3.1 and Microsoft.Data.Sqlite store and bind them),
-- booleans 0/1, DateTime values text, LastChanged the UTC time in .NET ticks.
-- LastChanged: the column default sets it on insert, the trigger of the table on every update (at least one
-- tick above the old value, so that each update changes it); EF reads it back and checks it on update.

CREATE TABLE ProjectBases (Id TEXT NOT NULL PRIMARY KEY, Number TEXT NOT NULL, Name TEXT, InternalName TEXT,
	FolderType INTEGER NOT NULL DEFAULT 0, Folder TEXT, JobsFolder TEXT, IsArchived INTEGER NOT NULL DEFAULT 0,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE TABLE JobBases (Id TEXT NOT NULL PRIMARY KEY, ProjectId TEXT NOT NULL REFERENCES ProjectBases (Id), Number TEXT NOT NULL,
	Name TEXT, InternalName TEXT, FolderType INTEGER NOT NULL DEFAULT 0, Folder TEXT,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE TABLE ModelBases (Id TEXT NOT NULL PRIMARY KEY, JobId TEXT NOT NULL REFERENCES JobBases (Id), Category TEXT,
	FolderType INTEGER NOT NULL DEFAULT 0, FileName TEXT, Tags TEXT, Notes TEXT,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE TABLE DrawingBases (Id TEXT NOT NULL PRIMARY KEY, JobId TEXT NOT NULL REFERENCES JobBases (Id),
	ModelId TEXT REFERENCES ModelBases (Id), Number TEXT NOT NULL,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE INDEX IX_JobBases_ProjectId ON JobBases (ProjectId);
CREATE INDEX IX_ModelBases_JobId ON ModelBases (JobId);
CREATE INDEX IX_DrawingBases_JobId ON DrawingBases (JobId);
CREATE INDEX IX_DrawingBases_ModelId ON DrawingBases (ModelId);

CREATE TABLE UnitTypes (Id TEXT NOT NULL PRIMARY KEY, Name TEXT NOT NULL, Symbol TEXT,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE TABLE CategoricalDataTypes (Id TEXT NOT NULL PRIMARY KEY, Name TEXT NOT NULL, IsFlags INTEGER NOT NULL DEFAULT 0,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE TABLE CategoricalDataTypeValues (Id TEXT NOT NULL PRIMARY KEY,
	CategoricalDataTypeId TEXT NOT NULL REFERENCES CategoricalDataTypes (Id) ON DELETE CASCADE, Code INTEGER NOT NULL, Value TEXT,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE TABLE PropertyTypes (Id TEXT NOT NULL PRIMARY KEY, Name TEXT NOT NULL, DataType INTEGER NOT NULL,
	CategoricalDataTypeId TEXT REFERENCES CategoricalDataTypes (Id), UnitTypeId TEXT NOT NULL REFERENCES UnitTypes (Id),
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE TABLE GenericClasses (Id TEXT NOT NULL PRIMARY KEY, Name TEXT NOT NULL,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE TABLE GenericClassProperties (Id TEXT NOT NULL PRIMARY KEY,
	GenericClassId TEXT NOT NULL REFERENCES GenericClasses (Id) ON DELETE CASCADE,
	PropertyTypeId TEXT NOT NULL REFERENCES PropertyTypes (Id),
	MinIntegerValue INTEGER NOT NULL DEFAULT 0, MaxIntegerValue INTEGER NOT NULL DEFAULT 0,
	MinDecimalValue REAL NOT NULL DEFAULT 0, MaxDecimalValue REAL NOT NULL DEFAULT 0,
	MinStringLength INTEGER NOT NULL DEFAULT 0, MaxStringLength INTEGER NOT NULL DEFAULT 0,
	IsDeprecated INTEGER NOT NULL DEFAULT 0, SortOrder INTEGER NOT NULL DEFAULT 0,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE TABLE GenericObjects (Id TEXT NOT NULL PRIMARY KEY, GenericClassId TEXT NOT NULL REFERENCES GenericClasses (Id),
	ParentGenericObjectId TEXT REFERENCES GenericObjects (Id), Type INTEGER NOT NULL DEFAULT 0, Name TEXT NOT NULL,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE TABLE GenericObjectProperties (GenericObjectId TEXT NOT NULL REFERENCES GenericObjects (Id) ON DELETE CASCADE,
	GenericClassPropertyId TEXT NOT NULL REFERENCES GenericClassProperties (Id) ON DELETE CASCADE,
	BoolValue INTEGER, IntegerValue INTEGER, DecimalValue REAL, StringValue TEXT, DateTimeValue TEXT, GuidValue TEXT,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000),
	PRIMARY KEY (GenericObjectId, GenericClassPropertyId));
CREATE TABLE ProjectGenericObjects (GenericObjectId TEXT NOT NULL PRIMARY KEY REFERENCES GenericObjects (Id) ON DELETE CASCADE,
	ProjectId TEXT NOT NULL REFERENCES ProjectBases (Id));
CREATE INDEX IX_GenericClassProperties_GenericClassId ON GenericClassProperties (GenericClassId);
CREATE INDEX IX_GenericObjects_ParentGenericObjectId ON GenericObjects (ParentGenericObjectId);
CREATE INDEX IX_GenericObjectProperties_GenericClassPropertyId ON GenericObjectProperties (GenericClassPropertyId);
CREATE INDEX IX_ProjectGenericObjects_ProjectId ON ProjectGenericObjects (ProjectId);

CREATE TABLE ReportTemplates (Id TEXT NOT NULL PRIMARY KEY, Type INTEGER NOT NULL, Name TEXT NOT NULL, Title TEXT, Areas TEXT,
	PaperSize INTEGER NOT NULL DEFAULT 0, PageOrientation INTEGER NOT NULL DEFAULT 0,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE TABLE ReportTemplateFields (ReportTemplateId TEXT NOT NULL REFERENCES ReportTemplates (Id) ON DELETE CASCADE,
	Field INTEGER NOT NULL, IsVisible INTEGER NOT NULL DEFAULT 0, Header TEXT, AlignmentHorizontal INTEGER NOT NULL DEFAULT 0,
	SortOrder INTEGER NOT NULL DEFAULT 0, PRIMARY KEY (ReportTemplateId, Field));
CREATE TABLE ReportTemplateOptions (ReportTemplateId TEXT NOT NULL REFERENCES ReportTemplates (Id) ON DELETE CASCADE,
	Option INTEGER NOT NULL, Value TEXT, PRIMARY KEY (ReportTemplateId, Option));

CREATE TABLE IdentityMaps (Type INTEGER NOT NULL, OldId INTEGER NOT NULL, NewId TEXT NOT NULL, PRIMARY KEY (Type, OldId));

CREATE TABLE SiteConfigurations (Id TEXT NOT NULL PRIMARY KEY, Name TEXT NOT NULL,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));
CREATE TABLE SiteConfigurationFolders (Id TEXT NOT NULL PRIMARY KEY,
	SiteConfigurationId TEXT NOT NULL REFERENCES SiteConfigurations (Id) ON DELETE CASCADE, Name TEXT NOT NULL, Folder TEXT,
	LastChanged INTEGER NOT NULL DEFAULT (strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000));

CREATE TRIGGER ProjectBases_LastChanged AFTER UPDATE ON ProjectBases BEGIN UPDATE ProjectBases SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER JobBases_LastChanged AFTER UPDATE ON JobBases BEGIN UPDATE JobBases SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER ModelBases_LastChanged AFTER UPDATE ON ModelBases BEGIN UPDATE ModelBases SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER DrawingBases_LastChanged AFTER UPDATE ON DrawingBases BEGIN UPDATE DrawingBases SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER UnitTypes_LastChanged AFTER UPDATE ON UnitTypes BEGIN UPDATE UnitTypes SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER CategoricalDataTypes_LastChanged AFTER UPDATE ON CategoricalDataTypes BEGIN UPDATE CategoricalDataTypes SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER CategoricalDataTypeValues_LastChanged AFTER UPDATE ON CategoricalDataTypeValues BEGIN UPDATE CategoricalDataTypeValues SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER PropertyTypes_LastChanged AFTER UPDATE ON PropertyTypes BEGIN UPDATE PropertyTypes SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER GenericClasses_LastChanged AFTER UPDATE ON GenericClasses BEGIN UPDATE GenericClasses SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER GenericClassProperties_LastChanged AFTER UPDATE ON GenericClassProperties BEGIN UPDATE GenericClassProperties SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER GenericObjects_LastChanged AFTER UPDATE ON GenericObjects BEGIN UPDATE GenericObjects SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER GenericObjectProperties_LastChanged AFTER UPDATE ON GenericObjectProperties BEGIN UPDATE GenericObjectProperties SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER ReportTemplates_LastChanged AFTER UPDATE ON ReportTemplates BEGIN UPDATE ReportTemplates SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER SiteConfigurations_LastChanged AFTER UPDATE ON SiteConfigurations BEGIN UPDATE SiteConfigurations SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;
CREATE TRIGGER SiteConfigurationFolders_LastChanged AFTER UPDATE ON SiteConfigurationFolders BEGIN UPDATE SiteConfigurationFolders SET LastChanged = max(strftime('%s','now') * 10000000 + substr(strftime('%f','now'), 4) * 10000 + 621355968000000000, OLD.LastChanged + 1) WHERE rowid = NEW.rowid; END;

-- Objects with their class name and their depth in the parent tree (Level 0 = root).
CREATE VIEW GenericObjectViews AS
WITH RECURSIVE Tree (Id, Level) AS (
	SELECT Id, 0 FROM GenericObjects WHERE ParentGenericObjectId IS NULL
	UNION ALL
	SELECT o.Id, t.Level + 1 FROM GenericObjects o JOIN Tree t ON o.ParentGenericObjectId = t.Id)
SELECT o.Id, o.GenericClassId, c.Name AS GenericClassName, o.ParentGenericObjectId, o.Type, o.Name, t.Level
FROM GenericObjects o JOIN Tree t ON t.Id = o.Id JOIN GenericClasses c ON c.Id = o.GenericClassId;

CREATE VIEW ProjectGenericObjectViews AS
SELECT v.Id, v.GenericClassId, v.GenericClassName, v.ParentGenericObjectId, v.Type, v.Name, v.Level, p.ProjectId
FROM GenericObjectViews v JOIN ProjectGenericObjects p ON p.GenericObjectId = v.Id;

-- Stored procedure bodies, run by the SQL Server stand-in for the command text "dbo.<Name> @param, ...".
CREATE TABLE StoredProcedures (Name TEXT NOT NULL PRIMARY KEY, Body TEXT NOT NULL);

-- ProjectGenericObjectsGet @projectId: eight result sets, in the order DalEfProjectGenericObjectsData reads them:
-- categorical data types, their values (by type, then code), unit types, property types, the classes of the
-- project's objects, their properties (by class, then sort order), the project's objects (by level, class name,
-- name) and their values (grouped by object).
INSERT INTO StoredProcedures (Name, Body) VALUES ('ProjectGenericObjectsGet', '
SELECT * FROM CategoricalDataTypes ORDER BY Name;
SELECT * FROM CategoricalDataTypeValues ORDER BY CategoricalDataTypeId, Code;
SELECT * FROM UnitTypes ORDER BY Name;
SELECT * FROM PropertyTypes ORDER BY Name;
SELECT * FROM GenericClasses
	WHERE Id IN (SELECT GenericClassId FROM ProjectGenericObjectViews WHERE ProjectId = @projectId) ORDER BY Name;
SELECT * FROM GenericClassProperties
	WHERE GenericClassId IN (SELECT GenericClassId FROM ProjectGenericObjectViews WHERE ProjectId = @projectId)
	ORDER BY GenericClassId, SortOrder;
SELECT o.* FROM GenericObjects o JOIN ProjectGenericObjectViews v ON v.Id = o.Id
	WHERE v.ProjectId = @projectId ORDER BY v.Level, v.GenericClassName, v.Name;
SELECT op.* FROM GenericObjectProperties op JOIN ProjectGenericObjects p ON p.GenericObjectId = op.GenericObjectId
	WHERE p.ProjectId = @projectId ORDER BY op.GenericObjectId;
');

-- Seed rows: the unit type of a property type without unit, and the system generic classes (GenericClass.cs).
INSERT INTO UnitTypes (Id, Name, Symbol) VALUES ('00000000-0000-0000-0000-000000000000', '(None)', '');
INSERT INTO GenericClasses (Id, Name) VALUES ('11111111-1111-1111-1111-111111111111', 'Folder');
INSERT INTO GenericClasses (Id, Name) VALUES ('00000000-0000-0000-0000-000000000100', 'Project Extended Data');
INSERT INTO GenericClasses (Id, Name) VALUES ('00000000-0000-0000-0000-000000000101', 'Job Extended Data');
INSERT INTO GenericClasses (Id, Name) VALUES ('00000000-0000-0000-0000-000000000102', 'Drawing Extended Data');
