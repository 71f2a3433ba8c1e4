using System.Collections.Generic;

namespace DBM.Services.AppPurchase
{
    ///<summary>
    /// Interface que expone los metodos del almacenador por defecto de compras.
    /// </summary>
    public interface ILocalStorage
    {
        #region Methods

        ///<summary>
        /// Realiza la cargar de los productos.
        /// </summary>
        void LoadPurchases();

        ///<summary>
        /// Realiza la guardar de los productos.
        /// </summary>
        void SaveChanges();

        ///<summary>
        /// Indica si el producto esta comprado.
        /// </summary>
        /// <returns>Retorna si el producto identificado por su marketId fue comprado.
        /// </returns>
        bool IsPurchased(string marketId);

        ///<summary>
        /// Registra una compra.
        /// </summary>
        void Purchase(string marketID);

        /// <returns>Lista los productos.
        /// </returns>
        IEnumerable<string> GetPurchasedID();

        #endregion

    }
}
