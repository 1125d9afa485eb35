using System;
using System.Globalization;
using System.IO;
using System.Text;
using Autodesk.Revit.DB;

namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// Helpers shared by the whole library: number text, parameters, names and files.
    /// </summary>
    public static class StaticUtils
    {
        // Numbers in product data and XML use '.', those the library writes in the user's culture may
        // use ','; text that is not a number reads as 0.
        public static double StringToDouble(string s)
        {
            double d = 0.0;
            if (s == null || !double.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return 0.0;
            }
            return d;
        }

        public static string DoubleToString(double d)
        {
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        // The value of the element's parameter of that name; false, with the value left as it was, when the
        // element has no such parameter or it holds another kind of value.
        public static bool getParameter(Element element, ref string value, string paramName)
        {
            Parameter parameter = element.get_Parameter(paramName);
            if (parameter == null || parameter.StorageType != StorageType.String)
            {
                return false;
            }
            value = parameter.AsString();
            return true;
        }

        public static bool getParameter(Element element, ref int value, string paramName)
        {
            Parameter parameter = element.get_Parameter(paramName);
            if (parameter == null || parameter.StorageType != StorageType.Integer)
            {
                return false;
            }
            value = parameter.AsInteger();
            return true;
        }

        // Lengths come in feet, Revit's internal unit.
        public static bool getParameter(Element element, ref double value, string paramName)
        {
            Parameter parameter = element.get_Parameter(paramName);
            if (parameter == null || parameter.StorageType != StorageType.Double)
            {
                return false;
            }
            value = parameter.AsDouble();
            return true;
        }

        // Sets the element's built-in parameter; false when it has none, or it is read-only or holds
        // another kind of value.
        public static bool setParameter(Element element, double value, BuiltInParameter paramId)
        {
            Parameter parameter = element.get_Parameter(paramId);
            return parameter != null && parameter.Set(value);
        }

        public static bool setParameter(Element element, int value, BuiltInParameter paramId)
        {
            Parameter parameter = element.get_Parameter(paramId);
            return parameter != null && parameter.Set(value);
        }

        #region Files

        // The user's temp folder without a trailing separator, as callers append "\" and a name.
        public static string getTempPath()
        {
            return Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        // Saves a family document as path, replacing a file already there; false if it can't be saved.
        public static bool saveDocumentAs(Document document, string path)
        {
            SaveAsOptions options = new SaveAsOptions();
            options.OverwriteExistingFile = true;
            try
            {
                document.SaveAs(path, options);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        // Deletes a file; false if there was none or it can't be deleted.
        public static bool deleteDiskFile(string path)
        {
            try
            {
                if (!File.Exists(path))
                    return false;
                File.Delete(path);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Product families

        // Sets the element's parameter of that name; false when it has none, or it is read-only or holds
        // another kind of value.
        public static bool setParameter(Element element, double value, string paramName)
        {
            Parameter parameter = element.get_Parameter(paramName);
            return parameter != null && parameter.Set(value);
        }

        public static bool setParameter(Element element, int value, string paramName)
        {
            Parameter parameter = element.get_Parameter(paramName);
            return parameter != null && parameter.Set(value);
        }

        public static bool setParameter(Element element, string value, string paramName)
        {
            Parameter parameter = element.get_Parameter(paramName);
            return parameter != null && parameter.Set(value);
        }

        // Whether the element has a parameter of that name
        public static bool parameterExists(Element element, string paramName)
        {
            return element.get_Parameter(paramName) != null;
        }

        // The name with the number at its end one higher: "Valve-1" gives "Valve-2"; a name that doesn't end
        // in a number gets 1 appended.
        public static string increaseNumberEndOfStr(string name)
        {
            int start = name.Length;
            while (start > 0 && char.IsDigit(name[start - 1]))
            {
                start--;
            }
            if (start == name.Length)
            {
                return name + "1";
            }
            return name.Substring(0, start) + (long.Parse(name.Substring(start), CultureInfo.InvariantCulture) + 1).ToString(CultureInfo.InvariantCulture);
        }

        // Drops the characters a file name can't hold
        public static void RemoveIllegalRfaCharacters(ref string name)
        {
            name = removeCharacters(name, "\\/:*?\"<>|");
        }

        // Drops the characters a Revit family, type or parameter name can't hold
        public static void RemoveIllegalRevitCharacters(ref string name)
        {
            name = removeCharacters(name, "\\:{}[]|;<>?`~");
        }

        private static string removeCharacters(string name, string characters)
        {
            StringBuilder kept = new StringBuilder();
            foreach (char c in name)
            {
                if (characters.IndexOf(c) < 0)
                    kept.Append(c);
            }
            return kept.ToString();
        }

        #endregion
    }
}
