using System.Collections.Generic;
using System.Threading.Tasks;
using WaveEngine.Common.Guide;

namespace DBM.Services.AppPurchase
{
    /// <summary>
    /// Interface que expone los servicios del manejador de las compras.
    /// </summary>
    public interface IDBMPurchaser
    {
        #region Methods

        /// <summary>
        /// Realiza la compra del producto.
        /// </summary>
        /// <param name="productId">Id del producto.</param>
        /// <returns>Task que indica si tuvo exito la compra.</returns>
        Task<bool> PurchaseProductAsync(string productId);

        /// <summary>
        /// Carga los datos de los productos desde la tienda.
        /// </summary>
        /// <param name="productIds">Ids de los productos.</param>
        /// <returns>Retorna una lista de productos.</returns>
        Task<List<Product>> LoadProductsAsync(List<string> productIds);
        #endregion
    }
}
