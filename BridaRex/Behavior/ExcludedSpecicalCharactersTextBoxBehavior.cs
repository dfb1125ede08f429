/*
 * Keeps a TextBox free of a configurable set of characters. On each text change the new text is
 * checked against ExcludedCharacters, and it is either recorded in _lastText as the last accepted
 * text or replaced by that text. OnAttached seeds _lastText and subscribes to TextChanged, and
 * OnDetaching unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Interactivity;
using System.Windows;
using System.Windows.Controls;
using BridaRex.Utils;
using System.Windows.Input;

namespace BridaRex.Behavior
{
    /// <summary>
    /// Behavior to avoid special characters
    /// </summary>
    public class ExcludedSpecicalCharactersTextBoxBehavior : Behavior<DependencyObject>
    {
        #region dependency properties

        /// <summary>
        /// List excluded characters
        /// </summary>
        public string ExcludedCharacters
        {
            // Each character of this string is rejected on its own, not as a sequence. The
            // registered default is an empty string, which accepts every text.
            get { return (string)GetValue(ExcludedCharactersProperty); }
            set { SetValue(ExcludedCharactersProperty, value); }
        }

        /// <summary>
        /// List excluded characters
        /// </summary>
        public static readonly DependencyProperty ExcludedCharactersProperty = DependencyProperty.Register("ExcludedCharacters", typeof(string), typeof(ExcludedSpecicalCharactersTextBoxBehavior), new PropertyMetadata(string.Empty));
        #endregion

        #region attributes

        /// <summary>
        /// Last text not excluded
        /// </summary>
        private string _lastText;


        #endregion

        #region overrides

        /// <summary>
        /// <see cref="Behavior.OnAttached"/>
        /// </summary>
        protected override void OnAttached()
        {
            // Only a TextBox can host this behavior; any other associated object makes attaching
            // fail with an ArgumentException.
            var textBox = AssociatedObject as TextBox;
            if (textBox == null)
            {
                throw new ArgumentException("NumericTextBoxBehavior can only be used with a TextBox.");
            }
            // Seeds the fallback with the text present at attach time, so the first rejected edit
            // reverts to it.
            _lastText = textBox.Text;
            textBox.TextChanged += this.TbOnTextChanged;
            // An InputScope already set on the TextBox is kept; a Number input scope is assigned
            // only when none is set.
            if (textBox.InputScope == null)
            {
                InputScope inputScope = new InputScope();
                inputScope.Names.Add(new InputScopeName(InputScopeNameValue.Number));
                textBox.InputScope = inputScope;
            }
        }

        /// <summary>
        /// <see cref="Behavior.OnDetaching"/>
        /// </summary>
        protected override void OnDetaching()
        {
            var textBox = AssociatedObject as TextBox;
            if (textBox != null)
            {
                textBox.TextChanged -= this.TbOnTextChanged;
            }
        }
        #endregion

        #region textbox handling methods

        /// <summary>
        /// Listener TextChanged event
        /// </summary>
        private void TbOnTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = AssociatedObject as TextBox;
            if (textBox != null)
            {
                if (!string.IsNullOrEmpty(ExcludedCharacters))
                {
                    bool bCorrect = true;
                    char[] charArray = ExcludedCharacters.ToCharArray();
                    // Stops at the first banned character found. For example, with
                    // ExcludedCharacters "<>" and text "ab<", '<' is found and bCorrect becomes
                    // false.
                    foreach (char tmp in charArray)
                    {
                        if (textBox.Text.IndexOf(tmp) != -1)
                        {
                            bCorrect = false;
                            break;
                        }
                    }

                    if (bCorrect)
                    {
                        _lastText = textBox.Text;
                        return;
                    }
                }
                else
                {
                    _lastText = textBox.Text;
                    return;

                }

                // Rejected edits end up here. The whole text is replaced by the last accepted
                // value, so a paste with one banned character is dropped entirely, and the caret
                // moves to the end. Assigning Text raises TextChanged again, and that nested call
                // sees the restored text.
                textBox.Text = _lastText;
                textBox.SelectionStart = textBox.Text.Length;
            }
        }

        #endregion
    }
}
