/*
 * Serializable data records for a card, each identified by CardNumber and Name, that hold two
 * AbilityItemInfo entries, Boss and Hero. Each entry holds arrays of AISpellTarget and
 * AIItemFactorTypes values.
 */
using System.Runtime.Serialization;

namespace DBMGameModel.Info
{
    [DataContract]
    public class AIItemInfo
    {
        /// <summary>
        /// The setters are internal. Only this assembly or a data-contract serializer, which can
        /// use non-public setters, fills these members.
        /// </summary>
        [DataMember]
        public string CardNumber { get; internal set; }
        [DataMember]
        public string Name { get; internal set; }
        [DataMember]
        public AbilityItemInfo Boss { get; internal set; }
        [DataMember]
        public AbilityItemInfo Hero { get; internal set; }
    }

    [DataContract]
    public class AbilityItemInfo
    {
        [DataMember]
        public AISpellTarget[] Targets { get; internal set; }
        [DataMember]
        public AIItemFactorTypes[] Factors { get; internal set; }
    }
}
