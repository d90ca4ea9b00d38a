-- Manifest.db: the bundle manifest, made by an outside packager, read-only here (BundleDatabase, ApplicationBundleDatabase).
-- Manifest.db beside this file is this schema with no rows, made by: sqlite3 Manifest.db < Manifest.sql
CREATE TABLE Apps (AppId GUID PRIMARY KEY, Name TEXT, ProgId TEXT, AppType INT);
CREATE TABLE Files (FileId GUID PRIMARY KEY, HashMethod TEXT, HashCode BLOB, Length INTEGER, OriginPath TEXT);
CREATE TABLE Asms (FileId GUID PRIMARY KEY REFERENCES Files(FileId), Name TEXT, Version BLOB, Culture TEXT, PublicKeyToken BLOB, IsExe BOOLEAN);
CREATE TABLE Vers (VersionId GUID PRIMARY KEY, AppId GUID REFERENCES Apps(AppId), VersionNumber BLOB, MainAssembly TEXT, MainClass TEXT, ReleaseType INT, TrustLevel INT, WpfEntryToken INT, FormsEntryToken INT, FullyAvailable BOOLEAN, MetadataFileId GUID REFERENCES Files(FileId));
CREATE TABLE Dirs (VersionId GUID REFERENCES Vers(VersionId), AppRelativePath TEXT);
CREATE TABLE FileRefs (VersionId GUID REFERENCES Vers(VersionId), FileId GUID REFERENCES Files(FileId), AppRelativePath TEXT, PreFetch BOOLEAN);
CREATE TABLE PacRefs (VersionId GUID REFERENCES Vers(VersionId), FileId GUID REFERENCES Files(FileId), TrustLevel INT, PreFetch BOOLEAN);
