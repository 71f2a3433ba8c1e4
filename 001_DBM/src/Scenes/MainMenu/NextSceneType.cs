namespace DBM.Scenes.MainMenu
{
    /// <summary>
    /// Enum de tipo de escena de juego a cargar.
    /// </summary>
    public enum NextSceneType
    {
        /// <summary>
        /// Enum para juego de un solo jugador.
        /// </summary>
        SinglePlayer,

        /// <summary>
        /// Enum para juego para pasar el omicron.
        /// </summary>
        PassAndPlay,

        /// <summary>
        /// Enum para juego en linea de acceso publico.
        /// </summary>
        OnlinePublic,

        /// <summary>
        /// Enum para juego en linea privado.
        /// </summary>
        OnlinePrivate
    }
}
