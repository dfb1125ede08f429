/*
 * Animates content changes through two ContentControl parts that the template must name _old and
 * _current. On each change the previous content moves into _old, which fades from 0.3 opacity to
 * 0. The new content goes into _current and slides in from 20 pixels to the left over 200 ms, and
 * once the slide ends _old is emptied. Content set before the template is applied is held in
 * currentcontent, and OnApplyTemplate places it into _current.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using System;

namespace BridaRex.Controls
{
public class ContentControlAnimation : ContentControl
{
	public ContentControlAnimation()
    {
        // The default style, and with it the template holding both parts, is looked up by this
        // type.
        this.DefaultStyleKey = typeof(ContentControlAnimation);
    }
    
    private ContentControl _old;
    private ContentControl _current;
    private object currentcontent = null;

    public override void OnApplyTemplate()
    {
        _old = GetTemplateChild("_old") as ContentControl;
        _current = GetTemplateChild("_current") as ContentControl;

        if (currentcontent != null) _current.Content = currentcontent;

        base.OnApplyTemplate();
    }

    protected override void OnContentChanged(object oldContent, object newContent)
    {
        base.OnContentChanged(oldContent, newContent);
        if ((_current != null) && (_old != null))
        {
            _old.Content = oldContent;
            _current.Content = newContent;
            CreateFadeIn(_current);
            CreateFadeOut(_old);
        }
        else
        {
            // Without both parts the new content is only remembered, for OnApplyTemplate to place.
            currentcontent = newContent;
        }
    }

    private void CreateFadeIn(DependencyObject element)
    {
        ThicknessAnimation fadeout = new ThicknessAnimation();
        fadeout.Duration = new Duration(TimeSpan.FromMilliseconds(200));
        fadeout.From = new Thickness(-20, 0, 0, 0);
        fadeout.To = new Thickness(0, 0, 0, 0);

        Storyboard.SetTarget(fadeout, element);
        Storyboard.SetTargetProperty(fadeout, new PropertyPath("Margin"));


        Storyboard sb = new Storyboard();
        sb.Children.Add(fadeout);
        sb.Completed += new EventHandler(Sb_Completed);
        sb.Begin();
    }

    private void CreateFadeOut(DependencyObject element)
    {
        DoubleAnimation fadeout = new DoubleAnimation();
        fadeout.Duration = new Duration(TimeSpan.FromMilliseconds(200));
        fadeout.From = 0.3;
        fadeout.To = 0.0;

        Storyboard.SetTarget(fadeout, element);
        Storyboard.SetTargetProperty(fadeout, new PropertyPath("Opacity"));


        Storyboard sb = new Storyboard();
        sb.Children.Add(fadeout);
        sb.Begin();
    }

    /// <summary>
    /// Runs when the slide-in storyboard ends and releases the previous content, so only _current
    /// holds content.
    /// </summary>
    private void Sb_Completed(object sender, EventArgs e)
    {
        _old.Content = null;
    }
}
}
