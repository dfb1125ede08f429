/*
 * Holds the caption, message, icon id, button texts and button color ids that a message dialog
 * shows. Two setters derive values from their input. CancelButtonText shows the cancel button when
 * the text is non-empty and collapses it otherwise. SetType picks the icon for the dialog type and
 * shows the cancel button only for WARNING_CONFIRM. Both write CancelButtonVisible, so whichever
 * runs last decides it.
 */
using System.Windows;
using static BridaRex.Utils.MessengerTokens;

namespace BridaRex.Models.Dialogs
{
  public class MessageDialogModel :ModelBase
  {
    public object Owner = null;
    /// <summary>
    /// An empty override, so this model does no extra setup on initialization.
    /// </summary>
    public override void InitializeEx()
    {
    }
    #region properties


    public string CaptionText
    {
      get { return captionText; }
      set { Set(() => CaptionText, ref captionText, value); }
    }

    public int Icon
    {
      get { return icon; }
      set { Set(() => Icon, ref icon, value); }
    }

    public string Message
    {
      get { return message; }
      set { Set(() => Message, ref message, value); }
    }

    public string OkButtonText
    {
      get { return okButtonText; }
      set { Set(() => OkButtonText, ref okButtonText, value); }
    }

    public string OkButtonColorId
    {
      get { return okButtonColorId; }
      set { Set(() => OkButtonColorId, ref okButtonColorId, value); }
    }

    public string CancelButtonColorId
    {
        get { return cancelButtonColorId; }
        set { Set(() => CancelButtonColorId, ref cancelButtonColorId, value); }
    }


    public string CancelButtonText
    {
      get { return cancelButtonText; }
      set
      {
        Set(() => CancelButtonText, ref cancelButtonText, value);
        // For example, "Cancel" makes the button visible, while null or "" collapses it.
        if (value == null || value == string.Empty)
          CancelButtonVisible = Visibility.Collapsed;
        else
          CancelButtonVisible = Visibility.Visible;
      }
    }

    public Visibility CancelButtonVisible
    {
      get { return cancelButtonVisible; }
      set { Set(() => CancelButtonVisible, ref cancelButtonVisible, value); }
    }

    #endregion

    #region fields
    private string captionText = "";
    /// <summary>
    /// The default icon id is the same as the one SetType gives ERROR and WARNING_CONFIRM.
    /// </summary>
    private int icon = 3560;
    private string message = "";
    private string okButtonText = "";
    private string okButtonColorId = "COLOR_ACCENT";
    private string cancelButtonColorId = "COLOR_ACCENT";
    private string cancelButtonText = "";
    /// <summary>
    /// This backing field is public, so assigning it directly skips Set.
    /// </summary>
    public Visibility cancelButtonVisible = Visibility.Collapsed;
    #endregion

    #region public methods
    public void SetType(MessageDialogInitMessage.DialogType type)
    {
      // A type not listed here leaves Icon unchanged.
      switch (type)
      {
        case MessageDialogInitMessage.DialogType.ERROR:
        case MessageDialogInitMessage.DialogType.WARNING_CONFIRM:
          Icon = 3560;
          break;
        case MessageDialogInitMessage.DialogType.SUCCESS:
          Icon = 3014;
          break;
        case MessageDialogInitMessage.DialogType.WARNING:
          Icon = 3015;
          break;
      }

      // This overwrites any visibility set earlier by CancelButtonText, so setting the text after
      // SetType is needed for it to decide visibility.
      CancelButtonVisible = type ==  MessageDialogInitMessage.DialogType.WARNING_CONFIRM ? Visibility.Visible : Visibility.Collapsed ;
    }

    #endregion
  }
}
