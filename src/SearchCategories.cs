/*
 * Lists the searchable fields of a product record as an enum whose members take implicit integer
 * values in declaration order.
 */
namespace SearchTableWorks
{
    /// <summary>
    /// Searchcategories definition
    /// </summary>
    public enum SearchCategories
    {
        /// <summary>
        /// ID is 0 and each later member is one higher, so AdditionalPDF5 is 45, SortNo 46 and None
        /// 47; inserting or reordering a member here changes the numbers of every member after it.
        /// </summary>
        ID, 
        Name, 
        Number, 
        Picture, 
        DescriptionText, 
        TenderText, 
        Flux, 
        Power, 
        NrLamps, 
        ProductType,
        DCMountingPlace,
        DCMountingType,
        DCAdjustability,
        DCDesign,
        DCProtection,
        DCMaxDimension,
        DCLampType,
        DCControlable,
        ILCOS,
        Socket,
        Color,
        ColorIndex,
        /// <summary>
        /// The numbered fields are separate members, so code cannot compute them from an index.
        /// </summary>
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
        LDC,
        AdditionalPicture1,
        AdditionalPicture2,
        AdditionalPicture3,
        AdditionalPicture4,
        AdditionalPicture5,
        MountingType,
        DescriptionId,
        Picture2,
        AdditionalPDF1,
        AdditionalPDF2,
        AdditionalPDF3,
        AdditionalPDF4,
        AdditionalPDF5,
        /// <summary>
        /// sort number of an article or group
        /// </summary>
        SortNo,
            
        /// <summary>
        /// no category; kept last, after all real categories
        /// </summary>
        None
    }
}
