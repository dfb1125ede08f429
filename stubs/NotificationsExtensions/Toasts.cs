// Stands in for the NotificationsExtensions library (toast content builder, not served here): the toast
// parts ToastManager sets, written out by GetContent() as the Windows toast XML schema. The library's
// enums that the program compiles itself (NotificationsExtensions/) are not repeated.
using System.Collections.Generic;
using System.Xml.Linq;
using NotificationsExtensions.Toasts;

namespace NotificationsExtensions
{
    public sealed class AdaptiveText : IToastBindingGenericChild
    {
        public string Text { get; set; }

        XElement IToastBindingGenericChild.ToXml()
        {
            return new XElement("text", Text ?? "");
        }
    }
}

namespace NotificationsExtensions.Tiles
{
    // The program imports this namespace but uses nothing from it.
    internal static class TilesNamespace
    {
    }
}

namespace NotificationsExtensions.Toasts
{
    public interface IToastBindingGenericChild
    {
        XElement ToXml();
    }

    public interface IToastActions
    {
        XElement ToXml();
    }

    public interface IToastButton
    {
        XElement ToXml();
    }

    public enum ToastGenericAppLogoCrop
    {
        Default,
        /// <summary>
        /// This stub offers only Default and None, while the library's crop enum also has Circle.
        /// </summary>
        None,
    }

    public sealed class ToastGenericAppLogo
    {
        public string Source { get; set; }
        public ToastGenericAppLogoCrop HintCrop { get; set; }

        internal XElement ToXml()
        {
            var image = new XElement("image", new XAttribute("placement", "appLogoOverride"), new XAttribute("src", Source ?? ""));
            // Default leaves the attribute out, as the schema's default applies then.
            if (HintCrop != ToastGenericAppLogoCrop.Default)
            {
                image.Add(new XAttribute("hint-crop", HintCrop.ToString().ToLowerInvariant()));
            }
            return image;
        }
    }

    public sealed class ToastBindingGeneric
    {
        public ToastBindingGeneric()
        {
            Children = new List<IToastBindingGenericChild>();
        }

        public IList<IToastBindingGenericChild> Children { get; private set; }
        public ToastGenericAppLogo AppLogoOverride { get; set; }

        internal XElement ToXml()
        {
            var binding = new XElement("binding", new XAttribute("template", "ToastGeneric"));
            foreach (var child in Children)
            {
                binding.Add(child.ToXml());
            }
            if (AppLogoOverride != null)
            {
                binding.Add(AppLogoOverride.ToXml());
            }
            return binding;
        }
    }

    public sealed class ToastVisual
    {
        public ToastBindingGeneric BindingGeneric { get; set; }

        internal XElement ToXml()
        {
            var visual = new XElement("visual");
            if (BindingGeneric != null)
            {
                visual.Add(BindingGeneric.ToXml());
            }
            return visual;
        }
    }

    public sealed class ToastButton : IToastButton
    {
        /// <summary>
        /// This stub accepts null content or arguments and later writes them as empty attributes,
        /// while the library's constructor throws ArgumentNullException for either.
        /// </summary>
        public ToastButton(string content, string arguments)
        {
            Content = content;
            Arguments = arguments;
        }

        public string Content { get; private set; }
        public string Arguments { get; private set; }

        XElement IToastButton.ToXml()
        {
            return new XElement("action", new XAttribute("content", Content ?? ""), new XAttribute("arguments", Arguments ?? ""));
        }
    }

    public sealed class ToastActionsCustom : IToastActions
    {
        public ToastActionsCustom()
        {
            // This stub's list takes any number of buttons, while the library's list holds at most
            // five and throws when a sixth is added.
            Buttons = new List<IToastButton>();
        }

        public IList<IToastButton> Buttons { get; private set; }

        XElement IToastActions.ToXml()
        {
            var actions = new XElement("actions");
            foreach (var button in Buttons)
            {
                actions.Add(button.ToXml());
            }
            return actions;
        }
    }

    public sealed class ToastContent
    {
        public ToastVisual Visual { get; set; }
        public string Launch { get; set; }
        public IToastActions Actions { get; set; }

        /// <summary>The toast XML, for XmlDocument.LoadXml.</summary>
        public string GetContent()
        {
            var toast = new XElement("toast");
            if (!string.IsNullOrEmpty(Launch))
            {
                toast.Add(new XAttribute("launch", Launch));
            }
            if (Visual != null)
            {
                toast.Add(Visual.ToXml());
            }
            if (Actions != null)
            {
                toast.Add(Actions.ToXml());
            }
            return toast.ToString(SaveOptions.DisableFormatting);
        }
    }
}
