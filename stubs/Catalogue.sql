-- Catalogue schema of the stand-in for the catalogue structure library (Structure): the tables
-- that SearchTableManager and the stand-in read, in their plainest form. Ids of all nodes share
-- one range. Flags are 0 or 1.
CREATE TABLE _DatabaseStatus ([Property] VARCHAR(255), [Value] TEXT);
-- Texts, one row per text and language of a node; language 0 is the default, and the rows of one
-- node, type and DialDefined are one text. Types are Structure.InfoTypes: 1 names, 2 numbers,
-- 3 descriptions, 4 advertisement texts, 5 lamp colours, 6 to 15 additional texts 1 to 10.
CREATE TABLE LanguageDependentInfo (ID INT, NodeID INT, LanguageDependentInfoTypeID INT, LanguageID INT, DialDefined INT, Content TEXT);
-- Language-independent infos of a node; type 16 is the sort number.
CREATE TABLE Info (NodeID INT, InformationTypeID INT, DialDefined INT, NumericContent DOUBLE, Content TEXT);
-- Status 1 is deleted.
CREATE TABLE Luminaire (ArticleNodeID INT, ArticleInfoID INT, InternalIdentifier VARCHAR(255), ProductTypeID INT, Status INT);
-- Files of a node: NodeSubType 1 are additional files, found by InternalName (Pic1, PDF1, ...);
-- FileCategory 1 are pictures, and the one with SortNo 0 is the node's picture.
CREATE TABLE File (ID INT, NodeID INT, NodeSubType INT, LanguageID INT, InternalName VARCHAR(255), FileCategory INT, SortNo INT);
-- NodeSubType is Structure.ProductSubTypes, 1 to 7, or a lamp type.
CREATE TABLE DesignCategory (ID INT, NodeSubType INT);
-- NodeSubType 2 to 11 are sorting groups 1 to 10.
CREATE TABLE SortingGroup (ID INT, NodeSubType INT);
-- The design categories and sorting groups of a luminaire.
CREATE TABLE ArticleLink (ArticleNodeID INT, NodeID INT);
CREATE TABLE Mounting (ID INT, ArticleNodeID INT, MountingType INT, DialDefined INT, Optional INT);
CREATE TABLE MountingTypeName (MountingType INT, DialDefined INT, LanguageID INT, Name VARCHAR(255));
CREATE TABLE Equipment (ID INT, ArticleNodeID INT, LampID INT, TotalLoad DOUBLE, NoLamps INT, LampCanOverridePhotometry INT);
CREATE TABLE Lamp (ID INT, LampTypeID INT, Flux DOUBLE, Power DOUBLE, ColorIndex DOUBLE, ILCOS VARCHAR(255), SocketType VARCHAR(255), PhotometryFileID INT);
-- The case geometries of a luminaire and their light emitting surfaces.
CREATE TABLE Geometry (ID INT, ArticleNodeID INT, Color INT);
CREATE TABLE LightEmittingSurface (ID INT, GeometryID INT, LampCanOverridePhotometry INT, LDCFileID INT);
-- The equipment that feeds a surface, and with Optional 1 those that may take its place.
CREATE TABLE SurfaceEquipment (SurfaceID INT, EquipmentID INT, Optional INT);
