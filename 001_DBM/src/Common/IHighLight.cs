using DBM.Common.Components;
using DBMGameModel.Logic;
using System.Collections.Generic;
using WaveEngine.Framework;

namespace DBM.Common
{
    /// <summary>
    /// Entries in the returned dictionary may be null, so callers must check each value before
    /// using the entity.
    /// </summary>
    public interface IHighLight
    {
        /// <summary>
        /// Crea la sombra de los cards y retorna su diccionario por si se quiere hacer alguna propiedad.
        /// </summary>
        /// <param name="cards">Cartas a las que se le va hacer highlight.</param>
        /// <param name="borderStyle">Estilo del borde de la carta.</param>
        /// <returns>Retorna el collider que se levanto. Si alguna carta no existia en este Component se retornan null en los elementos que corresponden a ellas.</returns>
        IDictionary<LogicCardBase, Entity> HighLightCards(IEnumerable<LogicCardBase> cards, BorderStyles borderStyle);
        /// <summary>
        /// Descarga los cards de dichos styles. El null borderStyle borra todos los highlights.
        /// </summary>
        /// <param name="borderStyle">Estilo del borde de la carta. Null borra todos.</param>
        void CleanHighLightCards(BorderStyles? borderStyle);
    }
}
