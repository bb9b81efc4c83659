// Stand-in for the catalogue structure library (namespace Structure), the maker's catalogue
// object model, part of its host program, which can't be had here: plain classes with the members
// that SearchTableManager reads, filled by the DBA stand-in in DBA.cs.
namespace Structure {
    using System.Collections.Generic;

    public enum ArticleStatus {
        Deleted = 1
    }

    public enum NodeSubTypes {
        File = 1,
        SortingGroup1,
        SortingGroup2,
        SortingGroup3,
        SortingGroup4,
        SortingGroup5,
        SortingGroup6,
        SortingGroup7,
        SortingGroup8,
        SortingGroup9,
        SortingGroup10
    }

    public enum ProductSubTypes {
        DCMountingPlace = 1,
        DCMountingType,
        DCAdjustability,
        DCDesign,
        DCProtection,
        DCControlable,
        DCMaxDimension
    }

    /// <summary>
    /// Types of texts and infos; type 1 are names.
    /// </summary>
    public enum InfoTypes {
        Name = 1,
        Number,
        Description,
        AdvertisementText,
        LampColor,
        AdditionalText1,
        AdditionalText2,
        AdditionalText3,
        AdditionalText4,
        AdditionalText5,
        AdditionalText6,
        AdditionalText7,
        AdditionalText8,
        AdditionalText9,
        AdditionalText10,
        ArticleSortNo
    }

    public enum FileCategories {
        Pictures = 1
    }

    /// <summary>
    /// A language-independent info of a node.
    /// </summary>
    public class Information {
        public int InformationTypeID { get; internal set; }
        public int DialDefined { get; internal set; }
        public double NumericContent { get; internal set; }
        public string Content { get; internal set; }
    }

    public class BasicObject {
        public BasicObject() {
            this.Infos = new List<Information>();
        }

        public List<Information> Infos { get; internal set; }
    }

    /// <summary>
    /// A text in every language it has: Content is the default (language 0), Translations the
    /// others.
    /// </summary>
    public class LanguageDependentInformation {
        public LanguageDependentInformation() {
            this.Content = string.Empty;
            this.Translations = new Dictionary<int, string>();
        }

        public int ID { get; internal set; }
        public int InformationTypeID { get; internal set; }
        public int DialDefined { get; internal set; }
        public string Content { get; internal set; }
        public Dictionary<int, string> Translations { get; private set; }

        /// <summary>
        /// Gives the text in the language, else the default text.
        /// </summary>
        public string GetContent(int langId) {
            return this.Translations.ContainsKey(langId) ? this.Translations[langId] : this.Content;
        }

        /// <summary>
        /// Gives the text of the first info of the type in the language, else an empty text.
        /// </summary>
        internal static string GetText(IEnumerable<LanguageDependentInformation> infos, InfoTypes type, int langId) {
            foreach (LanguageDependentInformation info in infos) {
                if (info.InformationTypeID == (int)type) {
                    return info.GetContent(langId);
                }
            }

            return string.Empty;
        }
    }

    public class File {
        public int ID { get; internal set; }
        public int NodeSubType { get; internal set; }
        public int LanguageID { get; internal set; }
        public string InternalName { get; internal set; }
        public int FileCategory { get; internal set; }
        internal int SortNo { get; set; }
    }

    public class NumberedObject {
        public object Content { get; internal set; }
        public int SortNo { get; internal set; }
    }

    public class Article : BasicObject {
        public int ID { get; internal set; }
        public int ArticleInfoID { get; internal set; }
        public string InternalIdentifier { get; internal set; }
        public int ProductTypeID { get; internal set; }
        public File Picture { get; internal set; }
        public List<LanguageDependentInformation> LangDepInfos { get; internal set; }
        public Mounting MountingNode { get; internal set; }
        public MountingOptionals MountingOptionalsNode { get; internal set; }
        public List<DesignCategory> DesignCategories { get; internal set; }
        public List<Group> Groups { get; internal set; }
        public List<File> Files { get; internal set; }
        internal List<Equipment> Equipments { get; set; }

        public List<Equipment> GetEquipments() {
            return this.Equipments;
        }

        public string GetName(int langId) {
            return LanguageDependentInformation.GetText(this.LangDepInfos, InfoTypes.Name, langId);
        }

        public string GetNumber(int langId) {
            return LanguageDependentInformation.GetText(this.LangDepInfos, InfoTypes.Number, langId);
        }

        public string GetDescription(int langId) {
            return LanguageDependentInformation.GetText(this.LangDepInfos, InfoTypes.Description, langId);
        }

        public string GetAdvertisementText(int langId) {
            return LanguageDependentInformation.GetText(this.LangDepInfos, InfoTypes.AdvertisementText, langId);
        }
    }

    /// <summary>
    /// A sorting group; its content is its files and texts.
    /// </summary>
    public class Group : BasicObject {
        public int ID { get; internal set; }
        public int NodeSubType { get; internal set; }
        public List<NumberedObject> ContentList { get; internal set; }
        public LanguageDependentInformation Description { get; internal set; }
        internal List<LanguageDependentInformation> LangDepInfos { get; set; }

        public string GetName(int langId) {
            return LanguageDependentInformation.GetText(this.LangDepInfos, InfoTypes.Name, langId);
        }
    }

    public class DesignCategory {
        public int ID { get; internal set; }
        public int NodeSubType { get; internal set; }
        internal List<LanguageDependentInformation> LangDepInfos { get; set; }

        public string GetName(int langId) {
            return LanguageDependentInformation.GetText(this.LangDepInfos, InfoTypes.Name, langId);
        }
    }

    public class Mounting {
        public int ID { get; internal set; }
        public int MountingType { get; internal set; }
        public int DialDefined { get; internal set; }
    }

    /// <summary>
    /// The optional mountings of a luminaire.
    /// </summary>
    public class MountingOptionals {
        public List<Mounting> Mountings { get; internal set; }
    }

    public class Equipment {
        public int ID { get; internal set; }
        public double TotalLoad { get; internal set; }
        public int NoLamps { get; internal set; }
        public bool LampCanOverridePhotometry { get; internal set; }
        internal int LampID { get; set; }
    }

    /// <summary>
    /// The technical values of a lamp.
    /// </summary>
    public class LampValues {
        public double Flux { get; internal set; }
        public double Power { get; internal set; }
        public double ColorIndex { get; internal set; }
        public string ILCOS { get; internal set; }
        public string SocketType { get; internal set; }
    }

    public class LampGeometry {
        public int ID { get; internal set; }
        public int LampTypeID { get; internal set; }
        public LampValues LampData { get; internal set; }
        public List<LanguageDependentInformation> LangDepInfos { get; internal set; }
        public List<File> Files { get; internal set; }
        public File PhotometryFile { get; internal set; }

        public string GetName(int langId) {
            return LanguageDependentInformation.GetText(this.LangDepInfos, InfoTypes.Name, langId);
        }

        public string GetLampColor(int langId) {
            return LanguageDependentInformation.GetText(this.LangDepInfos, InfoTypes.LampColor, langId);
        }
    }

    /// <summary>
    /// A geometry of a luminaire, with its light emitting objects.
    /// </summary>
    public class DataItem {
        public Geometry Geo { get; internal set; }
        public List<LEO> LEOList { get; internal set; }
    }

    public class Geometry {
        public int ID { get; internal set; }
        public int Color { get; internal set; }
    }

    /// <summary>
    /// A light emitting object: a surface, fed by an equipment with its lamp, and the equipments
    /// that may take its place.
    /// </summary>
    public class LEO {
        public LightEmittingSurface LightEmittingSurface { get; internal set; }
        public LampData LampData { get; internal set; }
        public List<LampData> LampDataOptionals { get; internal set; }
    }

    public class LightEmittingSurface {
        public int ID { get; internal set; }
        public bool LampCanOverridePhotometry { get; internal set; }
        public File LDC { get; internal set; }
    }

    public class LampData {
        public Equipment Equip { get; internal set; }
        public LampGeometry Lamp { get; internal set; }
    }
}
