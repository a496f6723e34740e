/*
 * Kinds of analysis; each [Description] is the display name GetDescription returns.
 * AnalysisViewModel maps every value to a results view model, so a new value needs an entry in
 * that map or FromModel throws.
 */
using System.ComponentModel;

namespace Dal.Enums
{
    public enum AnalysisType
    {
        [Description("ВИЧ")]
        Hiv,

        [Description("Основной")]
        Main,

        [Description("Спермограмма")]
        Spermogramma,

        [Description("Дополнительный")]
        Additional,

        [Description("ТПГА")]
        Tpha,

        [Description("ТТГ")]
        Tsh,

        [Description("Реакция Вассермана")]
        Rw,

        [Description("RPR")]
        Rpr,

        [Description("Общий анализ мочи")]
        Urinalysis,

        [Description("Копрограмма")]
        Coprogram,

        [Description("ПСА")]
        Pssa,

        [Description("Общий")]
        General
    }
}
