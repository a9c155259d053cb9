/*
 * Produces a new RestoreManaAction for the UI's mobile on each call; ui must be set first.
 */
using Microsoft.Xna.Framework;
using SelsaVik.UI;
using SelsaVik.Objects;
using SelsaVik.Objects.Mobs;

namespace SelsaVik.Actions
{
    public class RestoreManaActionFactory : ActionFactory
    {
        public override IGameAction GetAction()
        {
            return new RestoreManaAction(ui.Mob);
        }
    }
}
