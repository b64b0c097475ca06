/*
 * Runs the radio detection step of a wizard, using the radio configuration currently selected in
 * ConfigurationSheet as shared state. Showing the page starts the run: the page sets itself as
 * that configuration's output manager and asks it to continue, one step at a time. Each
 * acknowledgement passed to OnAckReceived prints the step's result and either moves on to the next
 * step or ends detection. Cancelling or a timeout also ends it. EndDetection is the common exit:
 * it stops the timer, reports the outcome, closes the serial port and sets which wizard buttons
 * are active.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Timers;
using StepWizard;

namespace ConfRadio
{
    /// <summary>
    /// Page de détection des radios.
    /// </summary>
    public class DetectionPage: OutputPage, IRequestManager
    {
        /// <summary>
        /// Why detection stopped. EndDetection uses it to pick the message, the calls made on the
        /// configuration and the final wizard buttons.
        /// </summary>
        private enum EndDetectionCause
        {
            OK,
            KO,
            TimeOut,
            Cancel
        }

        /// <summary>
        /// Conteneur requis par le Concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public DetectionPage()
            : base()
        {
            // Cet appel est requis par le Concepteur.
            InitializeComponent();
        }

        /// <summary>
        /// The warning flag only matters when ack is true. For example, ack false with ignore true
        /// prints Failed but still continues.
        /// </summary>
        public override void OnAckReceived(bool ack, bool ignore, bool warning)
        {
            base.OnAckReceived(ack, ignore, warning);

            if (ack == true)
            {
                if (warning == true)
                    OutputWarning(ConfRadio.Resources.Output.Warning + "\n");
                else
                    OutputSuccess(ConfRadio.Resources.Output.OK + "\n");
            }
            else if (ignore == true)
                OutputError(ConfRadio.Resources.Output.Failed + "\n");
            else
                OutputError(ConfRadio.Resources.Output.Error + "\n");

            // When ignore is true, a failed step is skipped rather than aborting the whole
            // detection.
            if ((ack == true) || (ignore == true))
                ContinueDetection();
            else
                EndDetection(EndDetectionCause.KO);
        }

        /// <summary>
        /// Detection restarts each time the base class accepts activation, so going back and
        /// returning to this page runs it again from the start.
        /// </summary>
        public override bool OnSetActive()
        {
            // si la page n'est pas affichable on sort.
            if (base.OnSetActive() == false)
                return false;

            // On lance la détection automatique.
            this.StartDetection();

            return true;
        }

        /// <summary>
        /// Returning false keeps the wizard on this page so the Cancelled message stays visible.
        /// When detection is not running, the base class decides.
        /// </summary>
        public override bool OnQueryCancel()
        {
            if (ConfigurationSheet.SelectedRadioConfiguration.CurrentState == RadioConfiguration.State.Running)
            {
                // On annule la détection.
                ConfigurationSheet.SelectedRadioConfiguration.Cancel();

                // On arrête la détection.
                this.EndDetection(EndDetectionCause.Cancel);

                return false;
            }

            return base.OnQueryCancel();
        }

        /// <summary>
        /// The base class handles the timeout first, then detection is ended with the TimeOut
        /// cause.
        /// </summary>
        protected override void OnTimeout()
        {
            base.OnTimeout();
            
            // On arrête la détection.
            this.EndDetection(EndDetectionCause.TimeOut);
        }

        /// <summary>
        /// The wizard state set here keeps Back disabled while detection runs. OutputManager is
        /// assigned before the first Continue call.
        /// </summary>
        private void StartDetection()
        {
            // On met à jour les boutons de la feuille d'assistant.
            this.Sheet.SetWizardState(WizardState.NextEnabled | WizardState.IsFinishPage);

            // On indique l'activité par le logo animé.
            ConfigurationSheet.RunningIndicator = true;

            // On efface le texte précédent.
            this.OutputClear();

            // On cache le texte Press Next.
            this.FooterLabelVisible = false;

            // On initialise le gestionnaire de retour.
            ConfigurationSheet.SelectedRadioConfiguration.OutputManager = this;

            ConfigurationSheet.SelectedRadioConfiguration.Continue(this);
        }

        /// <summary>
        /// DetectionSuccessful means no steps remain; in any other state the configuration is asked
        /// for its next step.
        /// </summary>
        private void ContinueDetection()
        {
            if (ConfigurationSheet.SelectedRadioConfiguration.CurrentState == RadioConfiguration.State.DetectionSuccessful)
                this.EndDetection(EndDetectionCause.OK);
            else
            	ConfigurationSheet.SelectedRadioConfiguration.Continue(this);
        }

        /// <summary>
        /// The timer is stopped first, whatever the cause.
        /// </summary>
        private void EndDetection(EndDetectionCause cause)
        {
            // On arrête le minuteur.
            this.StopTimer();

            // On arrête l'indicateur d'activité.
            ConfigurationSheet.RunningIndicator = false;

            switch (cause)
            {
                case EndDetectionCause.OK:
                    this.OutputResult("\n" + ConfRadio.Resources.Output.DetectionSuccess);
                    ConfigurationSheet.SelectedRadioConfiguration.SendUserAdviseMessage();
                    break;
                case EndDetectionCause.KO:
                    this.OutputError("\n" + ConfRadio.Resources.Output.DetectionFailed);
                    ConfigurationSheet.SelectedRadioConfiguration.UserAdviseMessageCount++;
                    ConfigurationSheet.SelectedRadioConfiguration.Cancel();
                    break;
                case EndDetectionCause.Cancel:
                    this.OutputWarning("\n" + ConfRadio.Resources.Output.Cancelled);
                    ConfigurationSheet.SelectedRadioConfiguration.SendUserAdviseMessage();
                    break;
                case EndDetectionCause.TimeOut:
                    // Without a BinAdapter, a timeout is final. With one, the timeout is treated
                    // as a step that was not acknowledged, with ContinueOnFailure as the ignore
                    // flag. If that flag is true, Failed is printed and detection continues.
                    // Otherwise this call re-enters EndDetection with KO. The return skips the
                    // shared tail below so it runs only once.
                    if (this.BinAdapter == null)
                    {
                        this.OutputError("\n" + ConfRadio.Resources.Output.TimeOut);
                        ConfigurationSheet.SelectedRadioConfiguration.SendUserAdviseMessage();
                        ConfigurationSheet.SelectedRadioConfiguration.Cancel();
                    }
                    else
                    {
                        this.OnAckReceived(false, ConfigurationSheet.SelectedRadioConfiguration.ContinueOnFailure, true);
                        return;
                    }
                    break;
            }
            // This tail runs for OK, KO, Cancel and the timeout without a BinAdapter. For KO, it
            // sends the advise message after the count was incremented above.
            ConfigurationSheet.CloseSerialPort();
            ConfigurationSheet.SelectedRadioConfiguration.SendUserAdviseMessage();
            
            // On success, the footer and Next are shown and the page stops being the finish page.
            // On failure, Back is enabled so the user can go back and retry.
            if (cause == EndDetectionCause.OK)
            {
                // On met à jour les boutons de la feuille d'assistant.
                this.FooterLabelVisible = true;
                this.Sheet.SetWizardState(WizardState.NextEnabled);
            }
            else
                this.Sheet.SetWizardState(WizardState.BackEnabled | WizardState.NextEnabled | WizardState.IsFinishPage);
        }

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only when disposing is true.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Code généré par le Concepteur de composants

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.SuspendLayout();
            // 
            // DetectionPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DetectionPage";
            this.SubTitle = "The wizard is now detecting the radio.";
            this.Title = "Detection";

            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
