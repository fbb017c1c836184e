// Stands in for Xfx.XfxControls (Xfx.Controls, Android part): Init keeps the renderers linked in.
namespace Xfx
{
    public static class XfxControls
    {
        public static void Init()
        {
        }
    }
}
