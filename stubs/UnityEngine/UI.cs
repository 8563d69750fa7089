// Stand-in for the engine's UI (UnityEngine.UI): Graphic with its colour, Image and Text. Nothing is
// drawn: a panel shows or hides its parts through their colours and texts, which a run can read.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
