/*
 * Drives a multi-step wizard over an ordered list of forms and shows one form at a time. AddDialog
 * hooks each dialog's previous, next and finish controls to shared click handlers, so dialogs must
 * be added before Start. Start resets completion and shows the first form. The previous and next
 * handlers show the neighbouring form, hide the current one and move the shared index. Finish
 * marks the wizard complete and hides every dialog, while a caller-set cancel flag swallows
 * exactly one navigation click.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace GARLAVEX.SBA.POSConnect {
    public class WizardController {
        private bool _complete = false;
        public bool Complete {
            get { return _complete; }
        }

        /// <summary>
        /// Position of the shown dialog; it stays -1 until Start sets it to 0.
        /// </summary>
        private int _index = -1;
        private ArrayList _dialogs = new ArrayList();
        public ArrayList Dialogs {
            get { return _dialogs; }
        }

        /// <summary>
        /// Whichever navigation handler runs next consumes this flag: it clears it and returns
        /// without moving.
        /// </summary>
        private bool _cancelClick = false;
        public bool CancelClick {
            set { _cancelClick = value; }
        }

        public WizardController() {
        }

        public void AddDialog(Form dialog) {
            var wizardDialog = (dialog as IWizardDialog);
            _dialogs.Add(wizardDialog);
            // Any null control is left unhooked, so a dialog may omit any of the three buttons.
            if (wizardDialog.NavigatePrevious != null) {
                wizardDialog.NavigatePrevious.Click += new EventHandler(Wizard_NavigatePrevious);
            }
            if (wizardDialog.NavigateNext != null) {
                wizardDialog.NavigateNext.Click += new EventHandler(Wizard_NavigateNext);
            }
            if (wizardDialog.NavigateFinish != null) {
                wizardDialog.NavigateFinish.Click += new EventHandler(Wizard_NavigateFinish);
            }
        }

        public void Start() {
            _complete = false;
            _index = 0;
            Form form = _dialogs[0] as Form;
            if (form != null) { form.Show(); }
        }

        public void Wizard_NavigatePrevious(object sender, EventArgs e) {
            if (_cancelClick) {
                _cancelClick = false;
                return;
            }
            
            Form form = _dialogs[_index] as Form;
            Form newForm = _dialogs[_index-1] as Form;
            newForm.Show();
            form.Hide();
            _index--;
        }

        public void Wizard_NavigateNext(object sender, EventArgs e) {
            if (_cancelClick) {
                _cancelClick = false;
                return;
            }

            // The index moves first, so from 0 this shows dialog 1 and hides dialog 0.
            _index++;
            Form form = _dialogs[_index - 1] as Form;
            Form newForm = _dialogs[_index] as Form;
            newForm.Show();
            form.Hide();
        }

        public void Wizard_NavigateFinish(object sender, EventArgs e) {
            if (_cancelClick) {
                _cancelClick = false;
                return;
            }            
            _complete = true;
            for (int i = 0; i < _dialogs.Count; i++) {
                Form form = _dialogs[i] as Form;
                form.Hide();
            }
        }
    }

    public interface IWizardDialog {
        Control NavigatePrevious { get; }
        Control NavigateNext { get; }
        Control NavigateFinish { get; }
    }

    public enum SyncConflictResult {
        Create,
        MapExisting,
        Skip
    }
}
