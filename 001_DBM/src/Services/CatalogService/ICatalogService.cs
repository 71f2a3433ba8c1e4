namespace DBM.Services.CatalogService
{
    /// <summary>
    /// Este servicio será el puente entre cualquier objecto en el juego que se quiere comunicar con otro
    /// sin que su forma de uso amarre a ninguno de los dos objetos.
    /// </summary>
    public interface ICatalogService
    {
        /// <summary>
        /// Obtiene un item del servicio
        /// </summary>
        /// <typeparam name="T">Tipo de item</typeparam>
        /// <returns>Item</returns>
        T GetItem<T>();

        /// <summary>
        /// Registra un item
        /// </summary>
        /// <typeparam name="T">Tipo de item</typeparam>
        /// <param name="item">Item</param>
        void RegisterItem<T>(T item);
    }
}
