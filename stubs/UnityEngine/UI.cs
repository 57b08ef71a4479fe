// Stand-in for Unity's UI (not Unity): a text and a slider that keep their values.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; }
    }

    /// <summary>
    /// The value stays within minValue..maxValue.
    /// </summary>
    public class Slider : Behaviour
    {
        private float minimum;
        private float maximum = 1;
        private float current;

        public float minValue
        {
            get { return minimum; }
            set
            {
                minimum = value;
                this.value = current;
            }
        }

        public float maxValue
        {
            get { return maximum; }
            set
            {
                maximum = value;
                this.value = current;
            }
        }

        public float value
        {
            get { return current; }
            set { current = Mathf.Clamp(value, minimum, maximum); }
        }
    }
}
