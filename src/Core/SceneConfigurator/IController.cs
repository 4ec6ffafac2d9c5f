namespace Core.SceneConfigurator
{
    /// <summary>
    /// Контроллер сцены. Инициализирует скрипты сцены.
    /// </summary>
    public interface IController
    {
        /// <summary>
        /// Запускает инициализацию сцены.
        /// </summary>
        void Init();
    }
}
