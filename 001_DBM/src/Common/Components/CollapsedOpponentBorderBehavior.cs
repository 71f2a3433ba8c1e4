/*
 * Maps the inherited border style to the collapsed boss profile's yellow or red selected sprite.
 * For any other style it returns false and leaves the texture unchanged.
 */
using static DBM.Resources.Atlas;

namespace DBM.Common.Components
{
    public class CollapsedOpponentBorderBehavior : BaseBorderBehavior
    {
        protected override bool InternalUpdateBorderStyle()
        {
            var updated = true;

            switch (this.borderStyle)
            {
                case BorderStyles.Yellow:
                    this.spriteAtlas.TextureValue = InGameGUI.bg_boss_profile_selected_yellow;
                    break;

                case BorderStyles.Red:
                    this.spriteAtlas.TextureValue = InGameGUI.bg_boss_profile_selected_red;
                    break;

                default:
                    updated = false;
                    break;
            }

            return updated;
        }
    }
}
