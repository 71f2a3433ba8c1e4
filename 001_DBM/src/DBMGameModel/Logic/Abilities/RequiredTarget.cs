/*
 * Empty marker attribute with no data and no behavior of its own.
 */
using System;

namespace DBMGameModel.Logic.Abilities {
    public class RequiredTarget : Attribute {
    }
}
