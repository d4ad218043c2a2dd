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
        private readonly string _filePath = Path.Combine(
            Path.GetDirectoryName(typeof(ConfigurationService<T>).Assembly.Location), "Settings", typeof(T).Name + ".json");

        /// <summary>
        /// Загрузить сохранённые настройки или новые, если их нет.
        /// </summary>
        public T Load()
        {
            return File.Exists(_filePath) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(_filePath)) : new T();
        }

        /// <summary>
        /// Сохранить настройки.
        /// </summary>
        public void Save(T value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
