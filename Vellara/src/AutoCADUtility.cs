/*
 * Reads facts about the running AutoCAD host and converts handle text. The language abbreviation
 * and product name come from the product's machine registry key, which is opened again on each
 * read and closed by the using block; a missing key raises ApplicationException. The release
 * number is parsed from ACADVER, paper space is detected from TileMode and CVPORT, and
 * StringToHandle turns hexadecimal text, such as the handles stored in Annotation's XData, into a
 * Handle.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Vellara
{
    public static class AutoCADUtility
    {
        /// <summary>
        /// Shared by LangAbbrev and ProductName when the product root key cannot be opened.
        /// </summary>
        private const string PRODUCT_KEY_NOT_FOUND = "La clé produit d'AutoCAD n'a pas été trouvée dans le registre.";

        public static string LangAbbrev
        {
            get
            {
                string key = HostApplicationServices.Current.MachineRegistryProductRootKey;
                using (RegistryKey acad = Registry.LocalMachine.OpenSubKey(key))
                {
                    if (acad == null)
                        throw new ApplicationException(PRODUCT_KEY_NOT_FOUND);
                    // Uppercased with the invariant culture, so the result does not depend on the
                    // current thread's culture.
                    return ((string)acad.GetValue("LangAbbrev")).ToUpperInvariant();
                }
            }
        }
        public static string ProductName
        {
            get
            {
                string key = HostApplicationServices.Current.MachineRegistryProductRootKey;
                using (RegistryKey acad = Registry.LocalMachine.OpenSubKey(key))
                {
                    if (acad == null)
                        throw new ApplicationException(PRODUCT_KEY_NOT_FOUND);
                    // Joins two registry values with " - ".
                    return (string)acad.GetValue("ProductName") + " - " + (string)acad.GetValue("Language");
                }
            }
        }
        public static double Release
        {
            get
            {
                // Keeps only the leading run of digits and dots, so a value such as "12.3s" gives
                // "12.3", which is parsed with the invariant culture so the dot is always the
                // decimal separator.
                Match a = Regex.Match((string)Application.GetSystemVariable("ACADVER"), @"^([\d\.]+)");
                if (a.Success)
                    return Convert.ToDouble(a.Groups[1].Value, CultureInfo.InvariantCulture);
                else
                    throw new ApplicationException("Ne parvient pas à extraire le numéro de Release de la variable ACADVER.");
            }
        }

        public static bool IsPaperSpaceCurrent
        {
            get
            {
                // True only on a layout tab (TileMode false) with CVPORT 1, the paper space
                // viewport itself, and not when a model space viewport inside the layout is
                // active.
                return !Application.DocumentManager.MdiActiveDocument.Database.TileMode && (short)Application.GetSystemVariable("CVPORT") == 1;
            }
        }

        /// <summary>
        /// Créé un handle à partir d'une chaîne de caractères en hexadécimal.
        /// </summary>
        /// <param name="hex">Chaîne de caractères hexa.</param>
        /// <returns>Handle.</returns>
        public static Handle StringToHandle(string hex)
        {
            // Base 16 parse, e.g. "1A3" gives 419; characters that are not hexadecimal make
            // Convert.ToInt64 throw FormatException.
            return new Handle(Convert.ToInt64(hex, 16));
        }
    }
}
