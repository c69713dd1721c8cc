using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CYLEBEX.FileConverters.Core
{
    /// <summary>
    /// Finds the converters, the classes that implement IDataReader or IDataWriter, in the
    /// assemblies of the application's folder, so that a converter put beside the program is used.
    /// </summary>
    public static class InterfaceDiscovery
    {
        private static readonly List<Type> converters = new List<Type>();

        public static void InitialiseAvailableConverters()
        {
            converters.Clear();
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                converters.AddRange(types.Where(t => t.IsClass && !t.IsAbstract
                    && (typeof(IDataReader).IsAssignableFrom(t) || typeof(IDataWriter).IsAssignableFrom(t))));
            }
        }

        public static IDataReader GetValidDataReader(string key, string fileName)
        {
            return Create<IDataReader>(key, fileName);
        }

        public static IDataWriter GetValidDataWriter(string key, string fileName)
        {
            return Create<IDataWriter>(key, fileName);
        }

        /// <summary>
        /// A new converter of type T that serves key and takes the file's extension, or null when
        /// none does.
        /// </summary>
        private static T Create<T>(string key, string fileName) where T : class
        {
            string extension = Path.GetExtension(fileName);
            foreach (Type type in converters.Where(t => typeof(T).IsAssignableFrom(t)))
            {
                DataConverterAttribute served = (DataConverterAttribute)Attribute.GetCustomAttribute(type, typeof(DataConverterAttribute));
                if (served != null && string.Equals(served.Key, key, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(served.Extension, extension, StringComparison.OrdinalIgnoreCase))
                {
                    return (T)Activator.CreateInstance(type);
                }
            }
            return null;
        }
    }
}
