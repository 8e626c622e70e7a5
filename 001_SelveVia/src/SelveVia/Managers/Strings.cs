/*
 * Static shortcuts that fetch the registered StringsManagerBase from the container and look up
 * localized text by key, optionally formatting it.
 */
using SelveVia.Interfaces;
using System;
using System.Resources;
using SelveVia.IO;

namespace SelveVia.Managers
{
    public static partial class Strings
    {
        public static string Get(string key, int? forcedLanguage = null)
        {
            var stringsManager = Container.Get<StringsManagerBase>();

            return stringsManager.GetString(key, forcedLanguage);
        }

        public static string Format(string key, params object[] formatParams)
        {
            var stringsManager = Container.Get<StringsManagerBase>();
            string result = null;

            try
            {
                // Any exception from lookup or String.Format, such as too few parameters, returns
                // error text naming the key instead.
                result = String.Format(Get(key), formatParams);
            }
            catch
            {
                result = "Error formatting " + key;
            }

            return result;
        }
    }
}
