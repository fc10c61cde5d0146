// Stand-in for UnityEngine.UI's controls as components: nothing is drawn, they hold what the scripts
// set (a colour, a text, a toggle's state).
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn;
    }
}
