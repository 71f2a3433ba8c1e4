/*
 * Forwards generic item lookup and registration to the engine's static Catalog behind the
 * ICatalogService interface.
 */
using WaveEngine.Framework.Services;

namespace DBM.Services.CatalogService
{
	public class CatalogService : ICatalogService
	{
		public T GetItem<T>()
		{
			return WaveEngine.Components.Catalog.GetItem<T>();
		}

		public void RegisterItem<T>(T item)
		{
			WaveEngine.Components.Catalog.RegisterItem<T>(item);
		}
	}
}
