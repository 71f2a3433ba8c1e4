namespace DBM.Extensions
{
    /// <summary>
    /// Descrive el (o los) tipo (s) de objetos a ser afectados por el efecto de resolución.
    /// </summary>
    public enum ResolutionTypes
    {
        /// <summary>
        /// Ninguno de los objetos será afectado por el efecto de resolución.
        /// </summary>
        None,

        /// <summary>
        /// Solo los objetos que se usan con el PickingComponent seran afectados.
        /// </summary>
        Picking,

        /// <summary>
        /// Solo los objetos que se usan en el Carousel seran afectados.
        /// </summary>
        Carousel,

        /// <summary>
        /// Los objetos que usan ambos componentes seran afectados.
        /// </summary>
        Both
    }
}
