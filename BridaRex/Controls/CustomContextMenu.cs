/*
 * A WPF ContextMenu that takes its colors from the shared color table in GlobalDataModel, using
 * either the home keys or the inner keys. The constructor loads the home set, because
 * IsHomeContextMenu defaults to true, and changing that property reloads the brushes through
 * refreshResources. OnPropertyChanged refuses any attempt to open the menu while
 * DisabledRightClick is true. ShowContextMenu clears that flag just long enough to open the menu
 * next to a given element. A SizeChanged handler shifts the menu by the placement target's size
 * when IsInnerContextMenu is set.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

namespace BridaRex.Controls
{
    public class CustomContextMenu : ContextMenu
    {
        /// <summary>
        /// These five brush properties default to null, but refreshResources fills all of them in
        /// the constructor and again on every IsHomeContextMenu change, so any value set from
        /// outside is overwritten at those points.
        /// </summary>
        public static readonly DependencyProperty InternalMenuTextColorProperty =
            DependencyProperty.Register("InternalMenuTextColor", typeof(Brush), typeof(CustomContextMenu), new PropertyMetadata(null));
        public static readonly DependencyProperty InternalBackgroundColorProperty =
            DependencyProperty.Register("InternalBackgroundColor", typeof(Brush), typeof(CustomContextMenu), new PropertyMetadata(null));
        public static readonly DependencyProperty InternalBorderColorProperty =
            DependencyProperty.Register("InternalBorderColor", typeof(Brush), typeof(CustomContextMenu), new PropertyMetadata(null));
        public static readonly DependencyProperty InternalMenuItemSeparatorColorProperty =
            DependencyProperty.Register("InternalMenuItemSeparatorColor", typeof(Brush), typeof(CustomContextMenu), new PropertyMetadata(null));
        public static readonly DependencyProperty InternalMenuItemOverColorProperty =
            DependencyProperty.Register("InternalMenuItemOverColor", typeof(Brush), typeof(CustomContextMenu), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so a new menu starts with the home colors. OnTypeMenuChanged runs only
        /// when the value actually changes, so setting true on a fresh menu reloads nothing.
        /// </summary>
        public static readonly DependencyProperty IsHomeContextMenuProperty =
           DependencyProperty.Register("IsHomeContextMenu", typeof(bool), typeof(CustomContextMenu), new PropertyMetadata(true,OnTypeMenuChanged));
        /// <summary>
        /// When true, OnPropertyChanged closes the menu as soon as IsOpen turns true. The only way
        /// to open it in that state is ShowContextMenu.
        /// </summary>
        public static readonly DependencyProperty DisabledRightClickProperty =
            DependencyProperty.Register("DisabledRightClick", typeof(bool), typeof(CustomContextMenu), new PropertyMetadata(false));
        /// <summary>
        /// Defaults to true, which means CustomContextMenu_SizeChanged offsets the menu by the
        /// target's size unless this is turned off.
        /// </summary>
        public static readonly DependencyProperty IsInnerContextMenuProperty = 
            DependencyProperty.Register("IsInnerContextMenu", typeof(bool), typeof(CustomContextMenu), new PropertyMetadata(true));
        public static readonly DependencyProperty MenuItemsCommandProperty = 
            DependencyProperty.Register("MenuItemsCommand", typeof(ICommand), typeof(CustomContextMenu), new PropertyMetadata(null));

        static CustomContextMenu()
        {
            // Makes WPF look up the default style keyed by this type rather than the one for
            // ContextMenu.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomContextMenu), new FrameworkPropertyMetadata(typeof(CustomContextMenu)));
        }

        public CustomContextMenu()
        {
            // IsHomeContextMenu still has its default of true here, so this always loads the
            // COLOR_HOME_* brushes first.
            refreshResources();
            this.SizeChanged += new SizeChangedEventHandler(CustomContextMenu_SizeChanged);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only a change of IsOpen to true is intercepted. Closing and every other property
            // change go straight to the base class.
            if (e.Property.Name == "IsOpen" && (bool)e.NewValue)
            {
                // Setting IsOpen back to false re-enters this method with NewValue false, which
                // reaches the base class. The true change is never passed on, so the menu does not
                // open.
                if (DisabledRightClick)
                    IsOpen = false;
                else 
                    base.OnPropertyChanged(e);
            } 
            else
                base.OnPropertyChanged(e);
        }

        private void CustomContextMenu_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only a FrameworkElement target has ActualWidth and ActualHeight. For any other
            // target, or with no target, the offsets stay as they are.
            FrameworkElement el = PlacementTarget as FrameworkElement;
            if (el != null && IsInnerContextMenu)
            {
                // For example, a 120×30 target gives HorizontalOffset 120 and VerticalOffset 30.
                // This runs on every size change of the menu, so it tracks the target's size at
                // that moment.
                this.HorizontalOffset = el.ActualWidth;
                this.VerticalOffset = el.ActualHeight;
            }
        }

        #region Properties
        [System.ComponentModel.Description("The context menu menuitem text color")]
        [System.ComponentModel.Browsable(false)]
        public Brush InternalMenuTextColor
        {
            get { return (Brush)GetValue(InternalMenuTextColorProperty); }
            set { SetValue(InternalMenuTextColorProperty, value); }
        }

        [System.ComponentModel.Description("The context menu background color")]
        [System.ComponentModel.Browsable(false)]
        public Brush InternalBackgroundColor
        {
            get { return (Brush)GetValue(InternalBackgroundColorProperty); }
            set { SetValue(InternalBackgroundColorProperty, value); }
        }

        [System.ComponentModel.Description("The context menu border color")]
        [System.ComponentModel.Browsable(false)]
        public Brush InternalBorderColor
        {
            get { return (Brush)GetValue(InternalBorderColorProperty); }
            set { SetValue(InternalBorderColorProperty, value); }
        }

        [System.ComponentModel.Description("The context menu menuitem separator color")]
        [System.ComponentModel.Browsable(false)]
        public Brush InternalMenuItemSeparatorColor
        {
            get { return (Brush)GetValue(InternalMenuItemSeparatorColorProperty); }
            set { SetValue(InternalMenuItemSeparatorColorProperty, value); }
        }

        [System.ComponentModel.Description("The context menu Menuitem over color")]
        [System.ComponentModel.Browsable(false)]
        public Brush InternalMenuItemOverColor
        {
            get { return (Brush)GetValue(InternalMenuItemOverColorProperty); }
            set { SetValue(InternalMenuItemOverColorProperty, value); }
        }

        [System.ComponentModel.Description("Is Home context menu")]
        [System.ComponentModel.Category("Advanced Properties")]
        public bool IsHomeContextMenu
        {
            get { return (bool)GetValue(IsHomeContextMenuProperty); }
            set { SetValue(IsHomeContextMenuProperty, value); }
        }

        [System.ComponentModel.Description("Show context menu")]
        [System.ComponentModel.Browsable(false)]
        public bool DisabledRightClick
        {
            get { return (bool)GetValue(DisabledRightClickProperty); }
            set { SetValue(DisabledRightClickProperty, value); }
        }

        [System.ComponentModel.Description("Is Home context menu")]
        [System.ComponentModel.Category("Advanced Properties")]
        public bool IsInnerContextMenu
        {
            get { return (bool)GetValue(IsInnerContextMenuProperty); }
            set { SetValue(IsInnerContextMenuProperty, value); }
        }

        [System.ComponentModel.Description("CustomContextMenu")]
        [System.ComponentModel.Category("Advanced Properties")]
        public ICommand MenuItemsCommand
        {
            get { return (ICommand)GetValue(MenuItemsCommandProperty); }
            set { SetValue(MenuItemsCommandProperty, value); }
        }

        #endregion

        
        #region  Methods

        private static void OnTypeMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so it recovers the instance from d before reloading that
            // menu's brushes.
            CustomContextMenu menu = d as CustomContextMenu;
            if (menu != null)
                menu.refreshResources();
        }

        public void ShowContextMenu(FrameworkElement el)
        {
            // The flag is saved so it can be restored after opening. Clearing it first lets the
            // IsOpen assignment below pass the check in OnPropertyChanged.
            bool disabledRightClickActual = DisabledRightClick;
            DisabledRightClick = false;  
            // This also attaches the menu to el, so later right-clicks on el open it, subject to
            // DisabledRightClick.
            ContextMenuService.SetContextMenu(el, this);
            ContextMenuService.SetPlacementTarget(this, el);
            ContextMenuService.SetPlacement(this, System.Windows.Controls.Primitives.PlacementMode.Left);
            IsOpen = true;
            // Restoring the flag does not close the open menu, because the check only runs when
            // IsOpen changes to true.
            DisabledRightClick = disabledRightClickActual;
         }
      
       private void refreshResources()
        {
            // Both branches set the same five brushes from the shared Colors table, keyed by
            // COLOR_HOME_* or COLOR_INNER_* names.
            if (IsHomeContextMenu)
            {
                InternalBackgroundColor = BridaRex.Utils.GlobalDataModel.Instance.WhiteMarkData.Colors["COLOR_HOME_MENUS_COLOR"];
                InternalBorderColor = BridaRex.Utils.GlobalDataModel.Instance.WhiteMarkData.Colors["COLOR_HOME_MENUS_COLOR_BORDER"];
                InternalMenuItemOverColor = BridaRex.Utils.GlobalDataModel.Instance.WhiteMarkData.Colors["COLOR_HOME_MENUS_COLOR_OVER"];
                InternalMenuItemSeparatorColor = BridaRex.Utils.GlobalDataModel.Instance.WhiteMarkData.Colors["COLOR_HOME_MENUS_COLOR_SEPARATOR"];
                InternalMenuTextColor = BridaRex.Utils.GlobalDataModel.Instance.WhiteMarkData.Colors["COLOR_HOME_MENUS_TEXT_COLOR"];
            }
            else
            {
                InternalBackgroundColor = BridaRex.Utils.GlobalDataModel.Instance.WhiteMarkData.Colors["COLOR_INNER_MENUS_COLOR"];
                InternalBorderColor = BridaRex.Utils.GlobalDataModel.Instance.WhiteMarkData.Colors["COLOR_INNER_MENUS_COLOR_BORDER"];
                InternalMenuItemOverColor = BridaRex.Utils.GlobalDataModel.Instance.WhiteMarkData.Colors["COLOR_INNER_MENUS_COLOR_OVER"];
                InternalMenuItemSeparatorColor = BridaRex.Utils.GlobalDataModel.Instance.WhiteMarkData.Colors["COLOR_INNER_MENUS_COLOR_SEPARATOR"];
                InternalMenuTextColor = BridaRex.Utils.GlobalDataModel.Instance.WhiteMarkData.Colors["COLOR_INNER_MENUS_TEXT_COLOR"];
            }
        }
        #endregion
    }
}
