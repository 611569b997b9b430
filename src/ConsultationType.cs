/*
 * Maps the four consultation type codes to French display labels. The string overload parses an
 * enum name first.
 */
using UnityEngine;

public static class ConsultationType
{
    [System.Serializable]
    public enum TYPE
    {
        CONSLT,
        POSTOP,
        PREVNT,
        URGNCY
    }

    public static string GetLabelFromType(TYPE type)
    {
        switch (type)
        {
            case TYPE.CONSLT:
                return "Médecine générale";
            case TYPE.POSTOP:
                return "Suivi";
            case TYPE.PREVNT:
                return "Prévention";
            case TYPE.URGNCY:
                return "Urgence";
            // Reached only by values outside the four members, such as a cast integer.
            default:
                return "Aucun";
        }
    }
    public static string GetLabelFromTypeString(string type)
    {
        // Enum.Parse is case-sensitive and throws ArgumentException on unknown names. A numeric
        // string such as "7" parses to an undefined value and gets "Aucun".
        return GetLabelFromType((TYPE)System.Enum.Parse(typeof(TYPE), type));
    }
}
