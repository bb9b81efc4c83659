// Stand-in for the loader of the catalogue structure library (namespace Structure), part of the
// maker's host program, which can't be had here: it loads the plain classes of Structure.cs from
// the tables of Catalogue.sql, through the Dial.Data.OleDatabases stand-in, read-only.
namespace Structure {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using Dial.Data.OleDatabases;

    /// <summary>
    /// Loads catalogue objects from the database file.
    /// </summary>
    public class DBA {
        private readonly OleDatabaseAccess m_Access;

        public DBA(string path) {
            this.m_Access = new OleDatabaseAccess(path, string.Empty);
        }

        public void OpenDBConnection() {
            this.m_Access.OpenDBConnection();
        }

        public void CloseDBConnection() {
            this.m_Access.CloseDBConnection();
        }

        /// <summary>
        /// Gives the ArticleNodeID of every luminaire whose status is not the one given.
        /// </summary>
        public DataTable GetLuminaireTableWithoutStatus(ArticleStatus status, bool useCache) {
            return this.Query("SELECT ArticleNodeID FROM Luminaire WHERE Status <> [P0:] ORDER BY ArticleNodeID;", (int)status);
        }

        /// <summary>
        /// Loads a luminaire with its texts, infos, files, mountings, design categories, groups
        /// and equipments; null when there is none with that id.
        /// </summary>
        public Article GetIncompleteLuminaire(int articleNodeId, int depth) {
            DataTable table = this.Query("SELECT ArticleInfoID, InternalIdentifier, ProductTypeID FROM Luminaire WHERE ArticleNodeID = [P0:];", articleNodeId);
            if (table.Rows.Count == 0) {
                return null;
            }

            DataRow row = table.Rows[0];
            Article art = new Article {
                ID = articleNodeId,
                ArticleInfoID = (int)row["ArticleInfoID"],
                InternalIdentifier = row["InternalIdentifier"] as string,
                ProductTypeID = (int)row["ProductTypeID"],
                Infos = this.GetInfos(articleNodeId),
                LangDepInfos = this.GetLangDepInfos(articleNodeId),
                Files = this.GetFiles("NodeID", articleNodeId),
                DesignCategories = new List<DesignCategory>(),
                Groups = new List<Group>(),
                Equipments = new List<Equipment>()
            };
            art.Picture = art.Files.Find(f => f.FileCategory == (int)FileCategories.Pictures && f.SortNo == 0);

            List<Mounting> optionals = new List<Mounting>();
            foreach (DataRow r in this.Query("SELECT ID, MountingType, DialDefined, Optional FROM Mounting WHERE ArticleNodeID = [P0:] ORDER BY ID;", articleNodeId).Rows) {
                Mounting mounting = new Mounting { ID = (int)r["ID"], MountingType = (int)r["MountingType"], DialDefined = (int)r["DialDefined"] };
                if ((int)r["Optional"] != 0) {
                    optionals.Add(mounting);
                } else if (art.MountingNode == null) {
                    art.MountingNode = mounting;
                }
            }

            if (optionals.Count > 0) {
                art.MountingOptionalsNode = new MountingOptionals { Mountings = optionals };
            }

            foreach (DataRow r in this.Query("SELECT DesignCategory.ID FROM DesignCategory INNER JOIN ArticleLink ON DesignCategory.ID = ArticleLink.NodeID WHERE ArticleLink.ArticleNodeID = [P0:] ORDER BY DesignCategory.ID;", articleNodeId).Rows) {
                art.DesignCategories.Add(this.GetDesignCategory((int)r["ID"], depth, false));
            }

            foreach (DataRow r in this.Query("SELECT SortingGroup.ID, SortingGroup.NodeSubType FROM SortingGroup INNER JOIN ArticleLink ON SortingGroup.ID = ArticleLink.NodeID WHERE ArticleLink.ArticleNodeID = [P0:] ORDER BY SortingGroup.ID;", articleNodeId).Rows) {
                art.Groups.Add(this.GetGroup((int)r["ID"], (int)r["NodeSubType"]));
            }

            foreach (DataRow r in this.Query("SELECT ID FROM Equipment WHERE ArticleNodeID = [P0:] ORDER BY ID;", articleNodeId).Rows) {
                art.Equipments.Add(this.GetEquipment((int)r["ID"]));
            }

            return art;
        }

        /// <summary>
        /// Gives the ids of the lamps of a luminaire's equipments.
        /// </summary>
        public List<int> SearchLampNodes(int articleNodeId, bool useCache) {
            List<int> ids = new List<int>();
            foreach (DataRow r in this.Query("SELECT DISTINCT LampID FROM Equipment WHERE ArticleNodeID = [P0:] ORDER BY LampID;", articleNodeId).Rows) {
                ids.Add((int)r["LampID"]);
            }

            return ids;
        }

        /// <summary>
        /// Loads a lamp with its values, texts and files; null when there is none with that id.
        /// </summary>
        public LampGeometry GetLampUsingFileCache(int lampNodeId, int depth, bool useCache) {
            DataTable table = this.Query("SELECT LampTypeID, Flux, Power, ColorIndex, ILCOS, SocketType, PhotometryFileID FROM Lamp WHERE ID = [P0:];", lampNodeId);
            if (table.Rows.Count == 0) {
                return null;
            }

            DataRow row = table.Rows[0];
            return new LampGeometry {
                ID = lampNodeId,
                LampTypeID = (int)row["LampTypeID"],
                LampData = new LampValues {
                    Flux = Convert.ToDouble(row["Flux"]),
                    Power = Convert.ToDouble(row["Power"]),
                    ColorIndex = Convert.ToDouble(row["ColorIndex"]),
                    ILCOS = row["ILCOS"] as string,
                    SocketType = row["SocketType"] as string
                },
                LangDepInfos = this.GetLangDepInfos(lampNodeId),
                Files = this.GetFiles("NodeID", lampNodeId),
                PhotometryFile = this.GetFile(row["PhotometryFileID"])
            };
        }

        /// <summary>
        /// Loads a design category with its names; null when there is none with that id.
        /// </summary>
        public DesignCategory GetDesignCategory(int id, int depth, bool useCache) {
            DataTable table = this.Query("SELECT NodeSubType FROM DesignCategory WHERE ID = [P0:];", id);
            if (table.Rows.Count == 0) {
                return null;
            }

            return new DesignCategory { ID = id, NodeSubType = (int)table.Rows[0]["NodeSubType"], LangDepInfos = this.GetLangDepInfos(id) };
        }

        /// <summary>
        /// Gives the name of a mounting type in the language, else its default name, else an empty
        /// text.
        /// </summary>
        public object GetMountingTypeName(int mountingType, int dialDefined, int langId, bool useCache) {
            DataTable table = this.Query("SELECT Name FROM MountingTypeName WHERE MountingType = [P0:] AND DialDefined = [P1:] AND LanguageID IN ([P2:], 0) ORDER BY LanguageID DESC;", mountingType, dialDefined, langId);
            return table.Rows.Count > 0 ? table.Rows[0]["Name"] : string.Empty;
        }

        /// <summary>
        /// Gives the case geometries of a luminaire with their light emitting objects.
        /// </summary>
        internal List<DataItem> GetDataItems(Article art) {
            List<DataItem> items = new List<DataItem>();
            foreach (DataRow g in this.Query("SELECT ID, Color FROM Geometry WHERE ArticleNodeID = [P0:] ORDER BY ID;", art.ID).Rows) {
                DataItem item = new DataItem { Geo = new Geometry { ID = (int)g["ID"], Color = (int)g["Color"] }, LEOList = new List<LEO>() };
                foreach (DataRow s in this.Query("SELECT ID, LampCanOverridePhotometry, LDCFileID FROM LightEmittingSurface WHERE GeometryID = [P0:] ORDER BY ID;", item.Geo.ID).Rows) {
                    LEO leo = new LEO {
                        LightEmittingSurface = new LightEmittingSurface { ID = (int)s["ID"], LampCanOverridePhotometry = (int)s["LampCanOverridePhotometry"] != 0, LDC = this.GetFile(s["LDCFileID"]) },
                        LampDataOptionals = new List<LampData>()
                    };
                    foreach (DataRow e in this.Query("SELECT EquipmentID, Optional FROM SurfaceEquipment WHERE SurfaceID = [P0:] ORDER BY EquipmentID;", leo.LightEmittingSurface.ID).Rows) {
                        Equipment equipment = this.GetEquipment((int)e["EquipmentID"]);
                        LampData lampData = new LampData { Equip = equipment, Lamp = this.GetLampUsingFileCache(equipment.LampID, 0, false) };
                        if ((int)e["Optional"] != 0) {
                            leo.LampDataOptionals.Add(lampData);
                        } else {
                            leo.LampData = lampData;
                        }
                    }

                    item.LEOList.Add(leo);
                }

                items.Add(item);
            }

            return items;
        }

        private Group GetGroup(int id, int nodeSubType) {
            Group group = new Group { ID = id, NodeSubType = nodeSubType, Infos = this.GetInfos(id), LangDepInfos = this.GetLangDepInfos(id), ContentList = new List<NumberedObject>() };
            foreach (File file in this.GetFiles("NodeID", id)) {
                group.ContentList.Add(new NumberedObject { Content = file, SortNo = file.SortNo });
            }

            foreach (LanguageDependentInformation info in group.LangDepInfos) {
                if (info.InformationTypeID == (int)InfoTypes.Description) {
                    group.Description = info;
                }

                group.ContentList.Add(new NumberedObject { Content = info, SortNo = group.ContentList.Count });
            }

            return group;
        }

        private Equipment GetEquipment(int id) {
            DataRow row = this.Query("SELECT LampID, TotalLoad, NoLamps, LampCanOverridePhotometry FROM Equipment WHERE ID = [P0:];", id).Rows[0];
            return new Equipment {
                ID = id,
                LampID = (int)row["LampID"],
                TotalLoad = Convert.ToDouble(row["TotalLoad"]),
                NoLamps = (int)row["NoLamps"],
                LampCanOverridePhotometry = (int)row["LampCanOverridePhotometry"] != 0
            };
        }

        private File GetFile(object id) {
            List<File> files = id is int ? this.GetFiles("ID", (int)id) : new List<File>();
            return files.Count > 0 ? files[0] : null;
        }

        private List<File> GetFiles(string column, int id) {
            List<File> files = new List<File>();
            foreach (DataRow r in this.Query("SELECT ID, NodeSubType, LanguageID, InternalName, FileCategory, SortNo FROM File WHERE " + column + " = [P0:] ORDER BY SortNo, ID;", id).Rows) {
                files.Add(new File {
                    ID = (int)r["ID"],
                    NodeSubType = (int)r["NodeSubType"],
                    LanguageID = (int)r["LanguageID"],
                    InternalName = r["InternalName"] as string ?? string.Empty,
                    FileCategory = (int)r["FileCategory"],
                    SortNo = (int)r["SortNo"]
                });
            }

            return files;
        }

        private List<Information> GetInfos(int nodeId) {
            List<Information> infos = new List<Information>();
            foreach (DataRow r in this.Query("SELECT InformationTypeID, DialDefined, NumericContent, Content FROM Info WHERE NodeID = [P0:];", nodeId).Rows) {
                infos.Add(new Information {
                    InformationTypeID = (int)r["InformationTypeID"],
                    DialDefined = (int)r["DialDefined"],
                    NumericContent = r["NumericContent"] is DBNull ? 0 : Convert.ToDouble(r["NumericContent"]),
                    Content = r["Content"] as string
                });
            }

            return infos;
        }

        /// <summary>
        /// Gives the texts of a node: the rows of one type and DialDefined are one text, whose id
        /// is that of its first row.
        /// </summary>
        private List<LanguageDependentInformation> GetLangDepInfos(int nodeId) {
            List<LanguageDependentInformation> infos = new List<LanguageDependentInformation>();
            foreach (DataRow r in this.Query("SELECT ID, LanguageDependentInfoTypeID, DialDefined, LanguageID, Content FROM LanguageDependentInfo WHERE NodeID = [P0:] ORDER BY ID;", nodeId).Rows) {
                int type = (int)r["LanguageDependentInfoTypeID"];
                int dialDefined = (int)r["DialDefined"];
                LanguageDependentInformation info = infos.Find(i => i.InformationTypeID == type && i.DialDefined == dialDefined);
                if (info == null) {
                    info = new LanguageDependentInformation { ID = (int)r["ID"], InformationTypeID = type, DialDefined = dialDefined };
                    infos.Add(info);
                }

                string text = r["Content"] as string ?? string.Empty;
                if ((int)r["LanguageID"] == 0) {
                    info.Content = text;
                } else {
                    info.Translations[(int)r["LanguageID"]] = text;
                }
            }

            return infos;
        }

        /// <summary>
        /// Runs a query whose parameters are [P0:], [P1:], ... in the order of the values.
        /// </summary>
        private DataTable Query(string sql, params object[] values) {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            for (int i = 0; i < values.Length; i++) {
                parameters.Add(new OleDatabaseCommandParameter("P" + i + ":", OleDbType.Integer, values[i]));
            }

            return this.m_Access.ExecuteDBQuery(sql, parameters, false);
        }
    }

    /// <summary>
    /// Holds the DBA that the engine loads through.
    /// </summary>
    public static class StructureCacheSettings {
        internal static DBA Dba { get; private set; }

        public static void SetDbaCache(DBA dba) {
            Dba = dba;
        }
    }

    /// <summary>
    /// The light engine: the geometries of a luminaire and their light emitting objects.
    /// </summary>
    public static class ULDEngine {

        /// <summary>
        /// Loads through the DBA that StructureCacheSettings.SetDbaCache registered.
        /// </summary>
        public static List<DataItem> GetDataItems(Article art) {
            return StructureCacheSettings.Dba.GetDataItems(art);
        }
    }
}
