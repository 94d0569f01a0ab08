/*
 * Holds a fixed horizontal span, a start x and a width, paired with a Polymorphism value; the
 * constructor sets all three once and the properties only read them back.
 */
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.Gui.Controls
{
    public class PolymorphicPosition
    {
        private float x;
        private float width;
        private Polymorphism poly;

        public PolymorphicPosition(float x, float width, Polymorphism poly)
        {
            this.x = x;
            this.width = width;
            this.poly = poly;
        }

        public float X
        {
            get { return x; }
        }

        public float Width
        {
            get { return width; }
        }

        public Polymorphism Polymorphism
        {
            get { return poly; }
        }
    }
}
