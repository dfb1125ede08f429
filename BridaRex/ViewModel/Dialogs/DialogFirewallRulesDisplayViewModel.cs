/*
 * Shows a list of firewall rules and lets the user edit a rule, move a rule's priority up or down,
 * filter and sort the list, and export all rules to a file. The constructor subscribes to
 * messenger messages and to the shared save singleton, and WindowClosed removes those
 * subscriptions, so WindowClosed must run or the singleton keeps a reference to this instance.
 * Edits and priority moves go through SaveRules, which starts a save on the singleton.
 * NotificationSaveListener receives the end of that save, clears the saving flag and reloads the
 * rules unless refreshAfterSave was cleared. Export opens a folder dialog, whose reply comes back
 * through ResponseDialogMessage and goes to a COM firewall object with its own listener.
 */
using System;
using System.Linq;
using BridaRex.Utils;

namespace BridaRex.ViewModel.Dialogs
{
	public class DialogFirewallRulesDisplayViewModel : WinCommonCommandsViewModel
	{
		#region Commands
		public System.Windows.Input.ICommand EditRuleCommand { get; private set; }
		public System.Windows.Input.ICommand ExportRulesCommand { get; private set; }
		public System.Windows.Input.ICommand IncrementRulePositionCommand { get; private set; }
		public System.Windows.Input.ICommand DecrementRulePositionCommand { get; private set; }
		public System.Windows.Input.ICommand TextFilterCommand { get; private set; }
		public System.Windows.Input.ICommand SortingCommand { get; private set; }
		#endregion Commands

		#region Fields
		/// <summary>
		/// Receives the end-of-save notification from the shared singleton. It is wired to
		/// NotificationSaveListener and added to the singleton's listener list in the constructor.
		/// </summary>
		Models.Listeners.GenericListener saveListener = new Models.Listeners.GenericListener();
		/// <summary>
		/// When true, the next end-of-save notification reloads the rules. Callers clear it before
		/// a save whose result the local list already shows. The end-of-save handler sets it back
		/// to true, and so does SaveRules when Save returns false, so each suppression covers one
		/// save only.
		/// </summary>
		bool refreshAfterSave = true;
		/// <summary>
		/// Created in the constructor and also exposed through DataModel. The handlers below
		/// dereference DataModel.LocalData without checking for null.
		/// </summary>
		public ExportedData dataModel = null;
		#endregion Fields

		public DialogFirewallRulesDisplayViewModel() : base(GalaSoft.MvvmLight.Messaging.Messenger.Default)
		{
			dataModel = new ExportedData();

			MessengerInstance.Register<Utils.MessengerTokens.ShellDialogResponseMessage>(this, ResponseDialogMessage);
			MessengerInstance.Register<Utils.MessengerTokens.FirewallEditRulesResponseMessage>(this, FirewallEditRulesResponseMessage);
			MessengerInstance.Register<Utils.MessengerTokens.RefreshMessage>(this, CheckRefresh);
			MessengerInstance.Register<Utils.MessengerTokens.GlobalActionMessage>(this, GlobalActionMessage);
			saveListener.NotifCallback += NotificationSaveListener;

			EditRuleCommand = new GalaSoft.MvvmLight.Command.RelayCommand<Models.Common.Firewall.RuleData>(EditRule);
			ExportRulesCommand = new GalaSoft.MvvmLight.Command.RelayCommand(ExportRules);
			IncrementRulePositionCommand = new GalaSoft.MvvmLight.Command.RelayCommand<Models.Dialogs.RuleDataEx>(IncrementRulePosition);
			DecrementRulePositionCommand = new GalaSoft.MvvmLight.Command.RelayCommand<Models.Dialogs.RuleDataEx>(DecrementRulePosition);
			TextFilterCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>(TextFilter);
			SortingCommand = new GalaSoft.MvvmLight.Command.RelayCommand<System.Windows.Controls.DataGridSortingEventArgs>(Sorting);

			// The listener is added to the shared save singleton. WindowClosed removes it from
			// that list together with the PropertyChanged handler.
			Models.Common.Firewall.SyncSaveRules.getInstance().listeners.Add(saveListener);
			Models.Common.Firewall.SyncSaveRules.getInstance().PropertyChanged += ConfigFirewallViewModel_PropertyChanged;
		}

		/// <summary>
		/// Ignores which property changed. It can only set the local flag to true; the notification
		/// handlers clear it.
		/// </summary>
		private void ConfigFirewallViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if(Models.Common.Firewall.SyncSaveRules.getInstance().Saving)
			{
				DataModel.LocalData.SavingRules = true;
			}
        }

        public override void WindowClosed()
		{
			base.WindowClosed();
			MessengerInstance.Unregister<Utils.MessengerTokens.ShellDialogResponseMessage>(this, ResponseDialogMessage);
			MessengerInstance.Unregister<Utils.MessengerTokens.FirewallEditRulesResponseMessage>(this, FirewallEditRulesResponseMessage);
			MessengerInstance.Unregister<Utils.MessengerTokens.RefreshMessage>(this, CheckRefresh);
			MessengerInstance.Unregister<Utils.MessengerTokens.GlobalActionMessage>(this, GlobalActionMessage);
			Models.Common.Firewall.SyncSaveRules.getInstance().listeners.Remove(saveListener);
			if(DataModel != null) DataModel.LocalData.FinalizeEx();
			Models.Common.Firewall.SyncSaveRules.getInstance().PropertyChanged -= ConfigFirewallViewModel_PropertyChanged;
		}

		void Sorting(System.Windows.Controls.DataGridSortingEventArgs e)
		{
			// Priority moves are enabled only while the grid is sorted by the Priority column.
			// Sorting by any other column turns them off.
			DataModel.LocalData.EnablePriorityChange = e.Column.SortMemberPath == "Priority";
		}

		void TextFilter(string text)
		{
			DataModel.LocalData.SetFilter(text);
		}

		private void CheckRefresh(Utils.MessengerTokens.RefreshMessage obj)
		{
			// Refresh messages are broadcast; only those that carry this dialog's token reload the
			// list.
			if(obj.TokenId == Utils.MessengerTokens.Tokens.DIALOG_FIREWALLRULESDISPLAY)
				DataModel.LocalData.Refresh();
		}

		private void ResponseDialogMessage(Utils.MessengerTokens.ShellDialogResponseMessage obj)
		{
			if(obj != null)
			{
				// Shell dialog replies reach every registered receiver. This check keeps only the
				// reply to the request that this instance sent from ExportRules.
				if(ReferenceEquals(obj.Receptor, this))
				{
					if(obj.ListSelectPaths != null && obj.ListSelectPaths.Count > 0)
					{
						Utils.NDKProxy proxy = Utils.NDKProxy.getInstance("BridaRex.dat", true);
						PSCCGUIUtilsLib.ICCGUIFirewall objFirewall = proxy.getObject("PSCCGUIUtils.Firewall") as PSCCGUIUtilsLib.ICCGUIFirewall;

						if(objFirewall != null && obj.ReceptorTag != null)
						{
							// ReceptorTag carries back the SenderTag set in ExportRules and is
							// parsed from its text into the enum. Text that is not an enum member
							// name makes Enum.Parse throw.
							FILE_FOLDER_TYPE fileType = (FILE_FOLDER_TYPE)System.Enum.Parse(typeof(FILE_FOLDER_TYPE), obj.ReceptorTag.ToString());

							switch(fileType)
							{
								case FILE_FOLDER_TYPE.EXPORT_RULES:
									{
										// Set before the COM call. It is cleared below if the call
										// fails, or in ListenerExportRules_NotifCallback when the
										// export reports back.
										DataModel.LocalData.SavingRules = true;

										NdkCoreApiLib.INDKListener listenerExportRules = new Models.Listeners.GenericListener();
										((Models.Listeners.GenericListener)listenerExportRules).NotifCallback += ListenerExportRules_NotifCallback;

										int r = Utils.COMUtils.CallMethod(delegate()
										{
											// Only the first selected path is used as the export
											// target.
											objFirewall.ExportAllRules(obj.ListSelectPaths.ElementAt(0), listenerExportRules);
										}, false);
										if(Utils.COMUtils.FAILED(r))
										{
											Utils.Logger.GetLogger().TraceMessage("CONFIG_FIREWALL", Utils.Logger.LogLevel.ERROR, "Error saving rules");
											DataModel.LocalData.SavingRules = false;
										}
									}
									break;
							}
						}
					}
				}
			}
		}

        private void ListenerExportRules_NotifCallback(NdkCoreApiLib.INDKEvent data)
		{
			bool bOk = false;

			// If reading or converting the event data fails inside CallMethod, bOk stays false and
			// an error is logged. The saving flag is cleared in either case.
			Utils.COMUtils.CallMethod(delegate() { bOk = Convert.ToBoolean(data.GetEventData()); }, false);
			if(!bOk) Utils.Logger.GetLogger().TraceMessage("CONFIG_FIREWALL", Utils.Logger.LogLevel.ERROR, "Error saving rules");
			DataModel.LocalData.SavingRules = false;
		}

		private void FirewallEditRulesResponseMessage(Utils.MessengerTokens.FirewallEditRulesResponseMessage obj)
		{
			if(obj != null && ReferenceEquals(obj.Receptor, this))
			{
				if(obj.Response == Utils.MessengerTokens.FirewallEditRulesResponseMessage.ResponseTypes.Saved)
				{
					// The local list already shows the state that was saved, so the reload after
					// this save is suppressed. The edit dialog sends Saved only after its changes
					// are applied.
					refreshAfterSave = false;
					SaveRules();
				}
			}
		}

		/// <summary>
		/// Tags the folder-dialog request so the reply handler can tell which operation it belongs
		/// to.
		/// </summary>
		enum FILE_FOLDER_TYPE
		{
			EXPORT_RULES
		}

		public ExportedData DataModel
		{
			get { return dataModel; }
			set { dataModel = value; }
		}

		private void DecrementRulePosition(Models.Dialogs.RuleDataEx obj)
		{
			// The rule is moved in the local list first, and the new order is then saved with the
			// reload suppressed, because the list already shows the new order.
			DataModel.LocalData.decrementPriority(obj);
			refreshAfterSave = false;
			SaveRules();
		}

		private void IncrementRulePosition(Models.Dialogs.RuleDataEx obj)
		{
			DataModel.LocalData.incrementPriority(obj);
			refreshAfterSave = false;
			SaveRules();
		}

		private void ExportRules()
		{
			Utils.MessengerTokens.ShellDialogInitMessage msg = new Utils.MessengerTokens.ShellDialogInitMessage(this);
			msg.CanSelectFolders = true;
			msg.CanSelectVirtualFolders = false;
			msg.ShowFilesCheckboxes = false;
			msg.ShowFoldersCheckboxes = false;
			msg.ShowAllowDenyOption = false;
			msg.ShowInsertFileName = true;
			msg.CaptionText = Utils.Translator.UANoTranslate("Guardar como");
			msg.TitleText = msg.CaptionText;
			// The dialog returns this value as ReceptorTag in its reply.
			msg.SenderTag = FILE_FOLDER_TYPE.EXPORT_RULES;
			Views.Dialogs.FolderDialogView dlg = new Views.Dialogs.FolderDialogView();
			// The init message is sent after the view is created and before the modal ShowDialog
			// call.
			MessengerInstance.Send(msg);
			dlg.ShowDialog(Utils.WindowsUtils.GetOwner());
		}

		void SaveRules()
		{
			// When Save returns false, the flag is reset here, so a suppression requested by the
			// caller does not carry over to a later save.
			if(Models.Common.Firewall.SyncSaveRules.getInstance().Save())
			{
				DataModel.LocalData.SavingRules = true;
			}
			else
				refreshAfterSave = true;
		}

		void NotificationSaveListener(NdkCoreApiLib.INDKEvent data)
		{
			Utils.Logger.GetLogger().TraceMessage("CONFIG_FIREWALL", Utils.Logger.LogLevel.ERROR, "Return from SaveRulesAsync()");
			DataModel.LocalData.SavingRules = false;

			// Example: IncrementRulePosition clears the flag and Save returns true. The
			// notification then skips the reload and sets the flag back to true, so the next save
			// reloads as usual.
			if(refreshAfterSave)
				DataModel.LocalData.RefreshRules();
			else
				refreshAfterSave = true;
		}

		private void EditRule(Models.Common.Firewall.RuleData obj)
		{
			// A null row does nothing. Rules opened this way can always be saved from the edit
			// dialog.
			if(obj != null)
				ShowRuleDialog(obj, true);
		}

		void ShowRuleDialog(Models.Common.Firewall.RuleData obj, bool canSave)
		{
			Views.Dialogs.FirewallEditRulesView dlg = new Views.Dialogs.FirewallEditRulesView();
			// The edit dialog replies with FirewallEditRulesResponseMessage carrying this instance
			// as Receptor. A Saved reply triggers SaveRules.
			Utils.MessengerTokens.FirewallEditRulesInitMessage msg = new Utils.MessengerTokens.FirewallEditRulesInitMessage();
			msg.Receptor = this;
			msg.Data = obj;
			msg.CanSave = canSave;
			MessengerInstance.Send(msg);
			dlg.ShowDialog(Utils.WindowsUtils.GetOwner());
		}

		private void GlobalActionMessage(Utils.MessengerTokens.GlobalActionMessage msg)
		{
			// Only a rollback action is handled: it finalizes the local model. All other actions
			// are ignored.
			if(msg != null && msg.action == Utils.MessengerTokens.GlobalActionMessage.TAction.ROLLBACK)
				DataModel.LocalData.FinalizeEx();
		}

		/// <summary>
		/// Pairs this dialog's own rules model with the process-wide GlobalDataModel instance. The
		/// local model is initialized here and finalized by FinalizeEx in WindowClosed or on
		/// rollback.
		/// </summary>
		public class ExportedData : GalaSoft.MvvmLight.ObservableObject
		{
			public Models.Dialogs.DialogFirewallRulesDisplayModel localDataModel = null;
			public Utils.GlobalDataModel globalDataModel = null;

			public ExportedData()
			{
				localDataModel = new Models.Dialogs.DialogFirewallRulesDisplayModel();
				localDataModel.InitializeEx();
				globalDataModel = Utils.GlobalDataModel.Instance;
			}

			public Utils.GlobalDataModel GlobalData
			{
				get { return globalDataModel; }
				set { globalDataModel = value; }
			}

			public Models.Dialogs.DialogFirewallRulesDisplayModel LocalData
			{
				get { return localDataModel; }
				set { localDataModel = value; }
			}
		}
	}
}
