/*
 * Holds a single BitmapFrame in Image so bound views update when it is replaced; its
 * initialization adds nothing to the base hooks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Resources;
using BridaRex.Utils;
using System.Security.Permissions;
using System.IO.Packaging;

namespace BridaRex.Models.Globals {
    public class ImagesResourceModel : ModelBase {
        #region Variables
        private BitmapFrame image;
       #endregion
 
        public ImagesResourceModel() {
            
        }

        #region Virtual Methods
        public override void InitializeEx() {
            
            

        }
        #endregion

        #region Properties
        /// <summary>
        /// Set raises PropertyChanged only when the new frame differs from the stored one.
        /// </summary>
        public BitmapFrame Image {
            get { return image; }
            set {Set(() => Image, ref image, value); }
        }
        #endregion

   }
}
