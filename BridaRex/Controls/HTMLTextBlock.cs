/*
 * Renders an HTMLText string inside a TextBlock. It converts the HTML to XAML with
 * HtmlToXamlConverter, parses the result as a Section, and rebuilds each Paragraph as a nested
 * TextBlock in one vertical StackPanel held by an InlineUIContainer. A static ref counter keeps a
 * single translation handler on the converter while any instance exists; that handler swaps named
 * font colors for brushes from the GlobalDataModel color table. After each rebuild, every
 * Hyperlink in the logical tree is named and hooked up, so a click runs HyperlinkCommand and a
 * press raises a mouse event on this control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Controls;
using HTMLConverter;
using System.Windows.Markup;
using System.ComponentModel;

namespace BridaRex.Controls
{
    /// <summary>
    /// Extendemos de TextBlock y añadimos una propiedad para renderizar el texto de HTML
    /// </summary>
    public class HTMLTextBlock : TextBlock
    {
        /// <summary>
        /// Ref. counter
        /// </summary>
        private static int countRef = 0;

        /// <summary>
        /// Only the first live instance subscribes, so the static handler is attached once however
        /// many blocks exist. The subscription is shared and affects every conversion
        /// HtmlToXamlConverter performs.
        /// </summary>
        public HTMLTextBlock() 
        {
            if (countRef == 0)
            {
                HtmlToXamlConverter.OnHTMLAttributeTranslating += new HtmlToXamlConverter.TranslateValue(HtmlToXamlConverter_OnHTMLAttributeTranslating);
            }
            countRef++;
        }

        /// <summary>
        /// The count drops only when the garbage collector finalizes an instance. The handler
        /// therefore stays attached until the last instance has been finalized.
        /// </summary>
        ~HTMLTextBlock()
        {
            countRef--;
            if (countRef == 0)
            {
                // A new delegate still removes the earlier one, because delegates to the same
                // static method compare equal.
                HtmlToXamlConverter.OnHTMLAttributeTranslating -= new HtmlToXamlConverter.TranslateValue(HtmlToXamlConverter_OnHTMLAttributeTranslating);
            }
        }

        /// <summary>
        /// Passes attribute values through unchanged, except font color. If a font color value is a
        /// key in the Colors table, it becomes the BrushConverter string for that brush.
        /// </summary>
        private static string HtmlToXamlConverter_OnHTMLAttributeTranslating(string tag, string attributte, string value)
        {
            string result = value;
            try
            {
                // ToLower makes the tag and attribute match case-insensitive. A null tag or
                // attribute throws here, and the exception is logged below.
                if (tag.ToLower() == "font" && attributte.ToLower() == "color")
                {
                    if (BridaRex.Utils.GlobalDataModel.Instance.WhiteMarkData.Colors.ContainsKey(value))
                        value = new BrushConverter().ConvertToString(BridaRex.Utils.GlobalDataModel.Instance.WhiteMarkData.Colors[value]);
                }
            }
            catch (Exception ex) 
            {
                BridaRex.Utils.Logger.GetLogger().TraceMessage("GENERIC_AREA", BridaRex.Utils.Logger.LogLevel.Error, "Error on HtmlToXamlConverter_OnHTMLAttributeTranslating function. Error: {0}", ex.Message);
            }           

            // value is only reassigned after the conversion succeeds, so on error the original
            // text is returned.
            return value;
        }

        #region Deps props
        /// <summary>
        /// The default is an empty string and the callback only fires on change, so nothing is
        /// rendered until HTMLText is set to a different value.
        /// </summary>
        public static readonly DependencyProperty HTMLTextProperty =
            DependencyProperty.Register("HTMLText", typeof(string), typeof(HTMLTextBlock),
            new PropertyMetadata("", new PropertyChangedCallback(OnHTMLChanged)));

        /// <summary>
        /// Shares OnHTMLChanged with HTMLText, so changing the limit re-renders the current HTML.
        /// </summary>
        public static readonly DependencyProperty TrimmingFixedProperty =
            DependencyProperty.Register("TrimmingFixed", typeof(int), typeof(HTMLTextBlock),
            new PropertyMetadata(0, new PropertyChangedCallback(OnHTMLChanged)));

        //Propiedad para ejecutar un Command que se lance al lanzarse el evento Click del Hyperlink
        public static readonly DependencyProperty HyperlinkCommandProperty =
           DependencyProperty.Register("HyperlinkCommand", typeof(ICommand), typeof(HTMLTextBlock), new PropertyMetadata(null));

        /// <summary>
        /// When null, Link_Click passes the clicked hyperlink's TargetName to the command instead.
        /// </summary>
        public static readonly DependencyProperty HyperlinkCommandParameterProperty =
          DependencyProperty.Register("HyperlinkCommandParameter", typeof(object), typeof(HTMLTextBlock), new PropertyMetadata(null));
        

        #endregion

        #region Props accessors
        [System.ComponentModel.Description("HTMLText")]
        [System.ComponentModel.Category("Advanced Properties")]
        public string HTMLText
        {
            get { return (string)GetValue(HTMLTextProperty); }
            set { SetValue(HTMLTextProperty, value); }
        }

        [System.ComponentModel.Description("TrimmingFixed")]
        [System.ComponentModel.Category("Advanced Properties")]
        public int TrimmingFixed
        {
            get { return (int)GetValue(TrimmingFixedProperty); }
            set { SetValue(TrimmingFixedProperty, value); }
        }

        [System.ComponentModel.Description("HTMLText")]
        [System.ComponentModel.Category("Advanced Properties")]
        public ICommand HyperlinkCommand
        {
            get { return (ICommand)GetValue(HyperlinkCommandProperty); }
            set { SetValue(HyperlinkCommandProperty, value); }
        }

        [System.ComponentModel.Description("HTMLText")]
        [System.ComponentModel.Category("Advanced Properties")]
        public object HyperlinkCommandParameter
        {
            get { return GetValue(HyperlinkCommandParameterProperty); }
            set { SetValue(HyperlinkCommandParameterProperty, value); }
        }
        #endregion

        /// <summary>
        /// Cuando cambia la variable que genera el HTML actualizar el coontrol
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnHTMLChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HTMLTextBlock source = d as HTMLTextBlock;
            if (source != null)
            {
                if (e.Property == HTMLTextProperty)
                {
                    // A null HTMLText is rendered as an empty string.
                    string html = e.NewValue == null ? string.Empty : e.NewValue.ToString();
                    source.UpdateHTML(html);
                }
                else if (e.Property == HTMLTextBlock.TrimmingFixedProperty)
                {
                    source.UpdateHTML(source.HTMLText);
                }
            }
        }

        /// <summary>
        /// Actualiza el control con el HTML sobre el que se trabaja, para ello suelo obtiene lo
        ///   que deberia contener el TextBlock.Inlines[0]
        ///   lo añade al control y configura el TextBlock
        /// </summary>
        public void UpdateHTML(string html)
        {         
            //En caso de que haya que hacer una limitación en line length hacemos esto... en el html metemos el nº de caracteres que queremos que nos informe el parseador en el XML resultante 
            //<span trimValue =\"50\">{0}</span>
            int maxCharacterCount = Math.Max(0, TrimmingFixed);
            // For example, TrimmingFixed 50 with html "<b>Hi</b>" becomes "<span
            // trimValue=\"50\"><b>Hi</b></span>". A zero or negative value leaves the HTML
            // unwrapped.
            if (maxCharacterCount > 0)
                html = string.Format("<span trimValue=\"{0}\">{1}</span>", maxCharacterCount, html);
            List<Paragraph> paragraphs = new List<Paragraph>();
            string xaml;
            try
            {

                xaml = HtmlToXamlConverter.ConvertHtmlToXaml(html, false);
                // If the parsed root is not a Section, sectionContent is null and the loop below
                // throws. The catch handles that case.
                Section sectionContent = XamlReader.Parse(xaml) as Section;

                foreach (Block t in sectionContent.Blocks)
                {
                    // Any block that is not a Paragraph fails this cast and sends control to the
                    // catch.
                    paragraphs.Add((Paragraph)t);
                }
            }
            catch (Exception)
            {

                // On a conversion or parse failure the method returns before touching Inlines, so
                // the previous content and its link handlers remain.
                return;

            }

            //Clear previous bindings
            foreach (InlineUIContainer ic in Inlines)
            {
                // Existing inlines are expected to be the InlineUIContainer and StackPanel of
                // TextBlocks that this method builds. Their IsEnabled bindings to this control are
                // released before the inlines are dropped.
                BindingOperations.ClearAllBindings(ic);
                StackPanel panel = ic.Child as StackPanel;
                if (panel != null)
                {
                    foreach (TextBlock tb in panel.Children)
                    {
                        BindingOperations.ClearAllBindings(tb);
                    }
                }
            }

            //Clear all the Inlines
            Inlines.Clear();
            // If there are no paragraphs, the control is left empty after the Clear above.
            if (paragraphs.Count != 0)
            {
                //we create a parent StackPanel for all the Paragraphs
                StackPanel panel = new StackPanel();
                panel.Orientation = Orientation.Vertical;

                //for every paragraph create a nested textblock to simulate the Paragraph behaviour
                foreach (Paragraph paragraph in paragraphs)
                {
                    TextBlock nestedBlock = new TextBlock();

                    // With trimming active, the control's own wrapping is kept so trimming can
                    // apply. Without trimming, each paragraph is forced to wrap.
                    if (this.TextTrimming != System.Windows.TextTrimming.None)
                        nestedBlock.TextWrapping = this.TextWrapping;
                    else
                        nestedBlock.TextWrapping = System.Windows.TextWrapping.Wrap; // Si no existe definimos un Wrap

                    Binding binding = new Binding(); binding.Path = new PropertyPath("IsEnabled");
                    binding.Mode = System.Windows.Data.BindingMode.OneWay;
                    binding.Source = this;

                    BindingOperations.SetBinding(nestedBlock, TextBlock.IsEnabledProperty, binding);

                    // The paragraph's alignment is copied only if the XAML set it explicitly, so
                    // an unset paragraph keeps the TextBlock default.
                    if (paragraph.ReadLocalValue(TextBlock.TextAlignmentProperty) != DependencyProperty.UnsetValue)
                        nestedBlock.TextAlignment = paragraph.TextAlignment;
                    nestedBlock.TextTrimming = this.TextTrimming;
                    // The switch reads the paragraph's effective alignment, so an unset paragraph
                    // still gets a matching HorizontalAlignment. Justify maps to Stretch.
                    switch (paragraph.TextAlignment)
                    {
                        case TextAlignment.Left:
                            nestedBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            break;
                        case TextAlignment.Center:
                            nestedBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                            break;
                        case TextAlignment.Right:
                            nestedBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                            break;
                        case TextAlignment.Justify:
                            nestedBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                            break;
                    }

                    // The inlines are snapshotted into an array so the loop never enumerates
                    // paragraph.Inlines while each inline is moved under nestedBlock.
                    Inline[] paragraphInlines = new Inline[paragraph.Inlines.Count];
                    paragraph.Inlines.CopyTo(paragraphInlines, 0);

                    foreach (Inline inline in paragraphInlines)
                    {
                        nestedBlock.Inlines.Add(inline);
                    }

                    panel.Children.Add(nestedBlock);
   
                }

                //Create a child InlineUIContainer
                InlineUIContainer newControlContainerInline = new InlineUIContainer(panel);
                Binding bindingInlineUIContainer = new Binding(); bindingInlineUIContainer.Path = new PropertyPath("IsEnabled");
                bindingInlineUIContainer.Mode = System.Windows.Data.BindingMode.OneWay;
                bindingInlineUIContainer.Source = this;

                // The container, like each nested block, follows this control's IsEnabled one way.
                BindingOperations.SetBinding(newControlContainerInline, TextBlock.IsEnabledProperty, bindingInlineUIContainer);

                Inlines.Add(newControlContainerInline);
                panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }

            // The hyperlinks come from freshly parsed XAML on every successful call, so handlers
            // never pile up on the same Hyperlink.
            SubscribeToAllHyperlinks();
       }
       
        /// <summary>
        /// Búsqueda recursiva de objetos visuales
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        private static IEnumerable<DependencyObject> GetVisuals(DependencyObject root)
        {
            // Despite its name, this walks the logical tree depth first, yielding each parent
            // before its descendants. OfType skips non-DependencyObject children such as plain
            // strings.
            foreach (var child in LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>())
            {
                yield return child;
                foreach (var descendants in GetVisuals(child))
                    yield return descendants;
            }
        }



        /// <summary>
        /// Nos vinculamos a los objetos para conseguir información sobre si se ha pulsado en un hiperlink o no y que desde nuestro control se pueda ejecutar un command con información de si se ha pulsado en alguna 
        /// </summary>
        private void SubscribeToAllHyperlinks()
        {
            // The lookup reaches Hyperlinks through the InlineUIContainer, the StackPanel and the
            // nested TextBlocks built by UpdateHTML.
            IEnumerable<Hyperlink> hyperlinks = GetVisuals(this).OfType<Hyperlink>();
            int i = 0;

            foreach (var item in hyperlinks)
            {
                // Names are assigned in tree order: HTMLTextBlock_0, HTMLTextBlock_1, and so on.
                item.Name = "HTMLTextBlock_" + i.ToString();
                // The true argument makes the handler run even when the Hyperlink has already
                // marked the mouse press as handled.
                item.AddHandler(TextBlock.MouseLeftButtonDownEvent, new MouseButtonEventHandler(Link_MouseLeftButtonDown), true);

                item.Click += Link_Click;
                i++;
            }
        }

        private void Link_Click(object sender, RoutedEventArgs e)
        {
            if (HyperlinkCommand != null)
            {
                Hyperlink documentLink = sender as Hyperlink;
                // For example, with no parameter set, a link whose TargetName is "help" sends
                // "help" to CanExecute and Execute.
                object param = HyperlinkCommandParameter != null ?  HyperlinkCommandParameter : documentLink.TargetName;
                if (HyperlinkCommand.CanExecute(param))
                {
                    HyperlinkCommand.Execute(param);
                }
            }
        }

        private void Link_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Turns a press on any link into a MouseLeftButtonUp raised on this control, with the
            // Hyperlink as Source and a zero timestamp, so listeners on the control can see which
            // link was pressed.
            RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice,0,MouseButton.Left) { RoutedEvent=TextBlock.MouseLeftButtonUpEvent, Source=sender });
        }
    }
}
