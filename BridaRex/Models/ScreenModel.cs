/*
 * Holds a screen's height and width, each written through ModelBase.Set and starting at 570 by
 * 770.
 */
namespace BridaRex.Models
{
    public class ScreenModel : ModelBase
    {
        /// <summary>
        /// Both keep these starting sizes until a caller assigns Height or Width.
        /// </summary>
        private int height = 570;
        private int width = 770;
         
        public ScreenModel()
        { }

        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                Set(() => Height, ref height, value);
            }
        }

        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                Set(() => Width, ref width, value);
            }
        }
    }
}
