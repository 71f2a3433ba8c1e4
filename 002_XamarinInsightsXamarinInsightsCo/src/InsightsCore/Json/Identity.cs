/*
 * Links the device to a user identifier and trait map, sent as API revision 1 with the identifier
 * as linked identity.
 */
using System.Collections.Generic;

namespace Xamarin.InsightsCore.Json
{
  internal class Identity : Envelope
  {
    public string Identifier;
    public IDictionary<string, string> Traits;

    public Identity(string identifier, IDictionary<string, string> traits)
      : base(1, identifier)
    {
      Traits = traits;
      Identifier = identifier;
    }

    internal string GetRepresentation()
    {
      // Copies the traits so the identifier key never touches the caller's dictionary; a trait
      // named x-xamarin-identifier is overwritten.
      var traits = new Dictionary<string, string>(Traits);
      traits ["x-xamarin-identifier"] = Identifier;
      return TinyJson.Serialize(traits);
    }
    
  }
}
