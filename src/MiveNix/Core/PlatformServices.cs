using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace MiveNix.Core
{
}
