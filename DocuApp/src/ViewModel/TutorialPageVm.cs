/*
 * Steps through a fixed tutorial of three images, each paired with the translated text at the same
 * index. Each tap on the image shows the next pair, and a tap on the last one pops the current
 * page from the main page's navigation stack.
 */
using ObdaRo.Models.Lang;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DocuApp.ViewModel
{
    class TutorialPageVm : ViewModelBase
    {
        /// <summary>
        /// The strings convert implicitly to ImageSource. This array must stay the same length as
        /// _texts, since both are read with ImageIndex.
        /// </summary>
        private readonly ImageSource[] _images =
        {
            "EcoAdd_iphone_1.png",
            "EcoAdd_iphone_2.png",
            "EcoAdd_iphone_3.png"
        };

        private readonly string[] _texts =
        {
            Translator.Translate("Tutorial1"),
            Translator.Translate("Tutorial2"),
            Translator.Translate("Tutorial3")
        };

        private int _imageIndex;

        public TutorialPageVm()
        {
            ImageTappedCommand = new Command(OnImageTapped);
        }

        public ImageSource DisplayedImage => _images[ImageIndex];
        public string DisplayedText => _texts[ImageIndex];
        public Command ImageTappedCommand { get; }

        /// <summary>
        /// The setter raises Notify for both displayed values, because both are computed from the
        /// index.
        /// </summary>
        private int ImageIndex
        {
            get => _imageIndex;
            set
            {
                _imageIndex = value;
                Notify(nameof(DisplayedImage), nameof(DisplayedText));
            }
        }

        public void OnImageTapped()
        {
            // With three images, taps at index 0 and 1 advance to 1 and 2, and the tap at index 2
            // closes the tutorial.
            if (ImageIndex < _images.Length - 1)
            {
                ImageIndex++;
            }
            else
            {
                Application.Current.MainPage.Navigation.PopAsync();
            }
        }
    }
}
