/*
 * Empty marker attribute, applied to the parameter fields of target providers.
 */
using System;

namespace DBMGameModel.Logic.Abilities {
    public class RequiredParameter : Attribute {
    }
}
