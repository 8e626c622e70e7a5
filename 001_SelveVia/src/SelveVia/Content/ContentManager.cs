/*
 * Caches embedded images as byte arrays and Skia typefaces, both keyed by the lowercased resource
 * name. Each name is read at most once through IFileOperations; later requests reuse the stored
 * entry. The first casing requested is the one actually read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SelveVia.ErrorHandling;
using SelveVia.Interfaces;
using SkiaSharp;
using Xamarin.Forms;

namespace SelveVia.Content
{
    public class ContentManager
    {
        public ImageSource LoadGlobal(string fileName)
        {
            // Prefixes the embedded resource path and passes this class's type as the calling
            // type; the resource name is case-normalized only for the cache key.
            return Load("SelveVia.Resources.embedded." + fileName, GetType());
        }

        private Dictionary<string,byte[]> Images = new Dictionary<string, byte[]>();
        private Dictionary<string, SKTypeface> SKTypefaces = new Dictionary<string, SKTypeface>();

        // Loads image into dictionary, and then returns an ImageSource to that image.
        public ImageSource Load(string fileName, Type typeOfCallingClass)
        {
            string fileNameToLower = fileName.ToLowerInvariant();
            if (!Images.ContainsKey(fileNameToLower))
            {
                // A failed read stores nothing and throws, so a later call for the same name tries
                // to read it again.
                GeneralResponse response = Container.Get<IFileOperations>().ReadBytes(fileName, out byte[] bytes, typeOfCallingClass);
                if (response.Succeeded)
                {
                    Images.Add(fileNameToLower, bytes);
                }
                else
                {
                    throw new Exception("Error loading " + fileName + " file. Received message: " + response.Message);
                }
            }

            // The factory runs each time the image source is opened and wraps the cached array in
            // a new stream, so every consumer gets its own read position over the same bytes.
            return ImageSource.FromStream(() => {
                return new MemoryStream(Images[fileNameToLower]);
            });
        }

        public SKTypeface LoadSkiaFontGlobal(string fileName)
        {
            string globalFileName = "SelveVia.Resources.embedded." + fileName;
            string globalFileNameLower = globalFileName.ToLowerInvariant();

            if (!SKTypefaces.ContainsKey(globalFileNameLower))
            {
                Assembly assembly = GetType().GetTypeInfo().Assembly;
                using (Stream inputStream = Container.Get<IFileOperations>().GetManifestResourceStream(globalFileName, assembly))
                {
                    MemoryStream stream = new MemoryStream();
                    // CopyTo leaves the position at the end; resetting it to 0 is needed, or the
                    // typeface would be built from an empty read.
                    inputStream.CopyTo(stream);
                    stream.Flush();
                    stream.Position = 0;
                    SKTypefaces.Add(globalFileNameLower, SKTypeface.FromStream(stream));
                }
            }

            // Returns the same cached typeface instance for every request with this name, in any
            // casing.
            return SKTypefaces[globalFileNameLower];
        }
    }
}
