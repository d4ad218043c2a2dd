using System.IO;
using Newtonsoft.Json;

namespace Plugin.Sdk.Services
{
    /// <summary>
    /// Настройки плагина в файле рядом с плагином.
    /// </summary>
    /// <typeparam name="T">Тип настроек.</typeparam>
    public class ConfigurationService<T> where T : new()
    {
        /// <summary>
        /// Путь к файлу настроек.
        /// </summary>
        public string FilePath { get; set; } = Path.Combine(
            Path.GetDirectoryName(typeof(ConfigurationService<T>).Assembly.Location), "Settings", typeof(T).Name + ".json");

        /// <summary>
        /// Загрузить сохранённые настройки или новые, если их нет.
        /// </summary>
        public T Load()
        {
            return File.Exists(FilePath) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(FilePath)) : new T();
        }

        /// <summary>
        /// Сохранить настройки.
        /// </summary>
        public void Save(T value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
