using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using GalsaRio.Common.Crypt;
using GalsaRio.Log;

namespace GalsaRio.Common.Config
{
    /// <summary>
    /// Reads and writes one settings class as XML in the file named by its SerializerSettings
    /// attribute (encrypted with the device key when IsEncrypted), keeping BackupCount numbered
    /// backups (.bak1 newest). After each load the static method named by SerializerEvents.AfterLoad
    /// is called with the result.
    /// </summary>
    public class SettingsSerializer<T> where T : class
    {
        public static string ConfigPath => Constants.ConfigPath;

        private readonly SerializerSettingsAttribute mSettings;
        private readonly string mFilePath;
        private readonly MethodInfo mAfterLoad;

        public SettingsSerializer(string folderPath = null)
        {
            mSettings = typeof(T).GetCustomAttribute<SerializerSettingsAttribute>() ?? new SerializerSettingsAttribute(typeof(T).Name + ".xml");
            string folder = !String.IsNullOrEmpty(folderPath) ? folderPath
                : mSettings.IsApplicationFolder ? AppDomain.CurrentDomain.BaseDirectory : ConfigPath;
            mFilePath = Path.Combine(folder, mSettings.FileName);

            string afterLoad = typeof(T).GetCustomAttribute<SerializerEventsAttribute>()?.AfterLoad;
            if (!String.IsNullOrEmpty(afterLoad))
            {
                mAfterLoad = typeof(T).GetMethod(afterLoad, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            }
        }

        public bool FileExists()
        {
            return File.Exists(mFilePath);
        }

        /// <summary>
        /// A missing file gives a new instance (a pre-configurable class first tries the file of the
        /// same name in the application folder); a file that can't be read, nor any backup, gives null.
        /// </summary>
        public T Load()
        {
            T ret = null;
            if (FileExists() || File.Exists(BackupName(1)))
            {
                ret = Read(mFilePath);
                for (int i = 1; ret == null && i <= mSettings.BackupCount; i++)
                {
                    ret = Read(BackupName(i));
                }
            }
            else
            {
                if (mSettings.IsPreConfigurable)
                {
                    ret = Read(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mSettings.FileName));
                }
                ret = ret ?? Activator.CreateInstance<T>();
            }
            mAfterLoad?.Invoke(null, new object[] { ret });
            return ret;
        }

        /// <summary>
        /// Writes a .temp file first, then shifts the backups and moves the .temp into place.
        /// </summary>
        public void Save(T instance)
        {
            if (instance == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(mFilePath));
            string tempName = mFilePath + ".temp";
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, instance);
                string text = writer.ToString();
                File.WriteAllText(tempName, mSettings.IsEncrypted ? Aes256Crypt.EncryptString(text) : text, Encoding.UTF8);
            }

            if (FileExists())
            {
                if (mSettings.BackupCount > 0)
                {
                    File.Delete(BackupName(mSettings.BackupCount));
                    for (int i = mSettings.BackupCount - 1; i >= 1; i--)
                    {
                        if (File.Exists(BackupName(i)))
                        {
                            File.Move(BackupName(i), BackupName(i + 1));
                        }
                    }
                    File.Move(mFilePath, BackupName(1));
                }
                else
                {
                    File.Delete(mFilePath);
                }
            }
            File.Move(tempName, mFilePath);
        }

        private string BackupName(int number)
        {
            return mFilePath + ".bak" + number;
        }

        private T Read(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                string text = File.ReadAllText(path, Encoding.UTF8);
                if (mSettings.IsEncrypted)
                {
                    text = Aes256Crypt.DecryptString(text);
                }
                using (var reader = new StringReader(text))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "SettingsSerializer.Read: {0}", path);
            }
            return null;
        }
    }
}
