/*
 * Drives the cardholder prompts on the PIN pad: amount, application, last-PIN-try and invalid-PIN
 * confirmations, debit account selection and cashback entry. Each prompt loops on Cpx58DisplayText
 * or Cpx58PromptAmount until it gets an event it handles. On most exits it clears the display with
 * Cpx59ClearDisplay, and it returns the event to the caller. A shared prompt timer can end any
 * wait: when it elapses it sets _promptTimeout, records a user-timeout status in _tagsObj and
 * cancels device comms.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Timers;
using TELNOVO.PaymentTransactionEngine;

namespace TELNOVO.PaymentTransactionEngine.PINPadDrivers.IngenicoCPX
{
    public partial class IngenicoCPXPINPad : PINPadBase, IPINPad
    {
        // Start Timer with maxTime equal to 'interval' in seconds
        private void StartPromptTimer(double interval)
        {
            // Reset the flag before arming so that a timeout left over from an earlier prompt is
            // not read as belonging to this one.
            _promptTimeout = false;
            // The timer takes milliseconds, so an interval of 30 seconds becomes 30000.
            _promptTimer.Interval = interval*1000;
            _promptTimer.Start();
        }

        // Stop the prompt timer.
        private void StopPromptTimer()
        {
            _promptTimer.Stop();
            _promptTimer.Enabled = false;
        }

        // Event function called by the timer
        private void PromptTimeoutEvent(Object obj, ElapsedEventArgs e)
        {
            // Disabling the timer keeps it from raising further elapsed events for the same
            // prompt.
            _promptTimer.Enabled = false;
            _promptTimeout = true;
            _tagsObj.SetIntValue(TagsObject.Element.TXN_STATUS, (int)PTxCore.TxnStatus.UserTimeout);

            this.TriggerEventLog(EventLogArgs.Level.Level2, "Prompt timeout", true);
            // Cancelling device comms is what interrupts a prompt still waiting on the pad. The
            // flag and transaction status are set before it, so code reacting to the cancellation
            // can already see the timeout recorded.
            _deviceComms.Cancel();
        }

        private PINPadEvent ConfirmAmount()
        {
            // Only the five listed events end the loop. Any other event from the pad just
            // redisplays the same two lines.
            while (true)
            {
                PINPadEvent pinPadEvent = Cpx58DisplayText(this.GetTransactionString(), this.GetAmountConfirmationString(), "", true);
                switch (pinPadEvent)
                {
                    case PINPadEvent.Success:
                    case PINPadEvent.Clear:
                    case PINPadEvent.Cancelled:
                    case PINPadEvent.Timeout:
                    case PINPadEvent.Error:
                        Cpx59ClearDisplay();
                        return pinPadEvent;
                    default:
                        break;
                }
            }
        }

        private PINPadEvent ConfirmApplication(string applicationName)
        {
            // "{0,15}?" right-aligns the press-OK text in a 15-character field and then appends
            // '?'. For example, "OK" becomes 13 spaces, "OK" and "?". Text longer than 15
            // characters is not cut.
            string questionMarkLine = string.Format(CultureInfo.InvariantCulture, "{0,15}?", Message.GetPINPadText(Message.PINPadMessageID.PRESS_OK, _cardHolderLanguage));

            while (true)
            {
                PINPadEvent pinPadEvent = Cpx58DisplayText(applicationName, questionMarkLine, "", true);

                switch (pinPadEvent)
                {
                    case PINPadEvent.Success:
                    case PINPadEvent.Clear:
                    case PINPadEvent.Cancelled:
                    case PINPadEvent.Timeout:
                    case PINPadEvent.Error:
                        Cpx59ClearDisplay();
                        return pinPadEvent;
                    default:
                        break;
                }
            }
        }

        private PINPadEvent ConfirmLastPinTry()
        {
            while (true)
            {
                // The first line is the last-PIN-try message. The second is the press-OK text
                // followed by '?'.
                PINPadEvent pinPadEvent = Cpx58DisplayText(
                    Message.GetPINPadText(Message.PINPadMessageID.LAST_PIN_TRY, 
                        _cardHolderLanguage), Message.GetPINPadText(Message.PINPadMessageID.PRESS_OK, 
                        _cardHolderLanguage) + "?", "", true);

                switch (pinPadEvent)
                {
                    case PINPadEvent.Success:
                    case PINPadEvent.Clear:
                    case PINPadEvent.Cancelled:
                    case PINPadEvent.Timeout:
                    case PINPadEvent.Error:
                        Cpx59ClearDisplay();
                        return pinPadEvent;
                    default:
                        break;
                }
            }
        }

        private PINPadEvent ConfirmInvalidPin()
        {
            while (true)
            {
                // Same layout as the last-PIN-try prompt, with the invalid-PIN message on the
                // first line.
                PINPadEvent pinPadEvent = Cpx58DisplayText(
                    Message.GetPINPadText(Message.PINPadMessageID.INVALID_PIN, 
                        _cardHolderLanguage), Message.GetPINPadText(Message.PINPadMessageID.PRESS_OK, 
                        _cardHolderLanguage) + "?", "", true);

                switch (pinPadEvent)
                {
                    case PINPadEvent.Success:
                    case PINPadEvent.Clear:
                    case PINPadEvent.Cancelled:
                    case PINPadEvent.Timeout:
                    case PINPadEvent.Error:
                        Cpx59ClearDisplay();
                        return pinPadEvent;
                    default:
                        break;
                }
            }
        }

        private PINPadEvent DebitAccountEntry()
        {
            while (true)
            {
                // "{0}{1,13}" writes the cheque text, then the savings text right-aligned in 13
                // characters. If those texts were "CHQ" and "SAV", the line would be "CHQ", ten
                // spaces, "SAV". It is shown as the third display line.
                string defaultAccount = string.Format(CultureInfo.InvariantCulture, "{0}{1,13}", Message.GetPINPadText(Message.PINPadMessageID.CHEQ, _cardHolderLanguage), Message.GetPINPadText(Message.PINPadMessageID.SAV, _cardHolderLanguage));
                PINPadEvent pinPadEvent = Cpx58DisplayText(Message.GetPINPadText(Message.PINPadMessageID.SELECT_ACCOUNT, _cardHolderLanguage), "", defaultAccount, true);
                switch (pinPadEvent)
                {
                    case PINPadEvent.Clear:
                    case PINPadEvent.Cancelled:
                    case PINPadEvent.Timeout:
                    case PINPadEvent.Error:
                    // The function keys are returned unchanged, so the caller decides which
                    // account each key means.
                    case PINPadEvent.F1KeyPressed:
                    case PINPadEvent.F2KeyPressed:
                    case PINPadEvent.F3KeyPressed:
                        Cpx59ClearDisplay();
                        return pinPadEvent;
                    // OK alone does not choose an account, so the selection prompt is shown again.
                    case PINPadEvent.Success:
                        continue;
                    default:
                        break;
                }
            }
        }

        private PINPadEvent CashbackEntry()
        {
            while (true)
            {
                PINPadEvent pinPadEvent;
                // Any language other than English gets the French cashback prompt.
                if (_cardHolderLanguage == PTxCore.Language.English)
                    pinPadEvent = Cpx58PromptAmount(_driverProperties.CashbackPromptEnglish.Prompt, "", _driverProperties.CashbackPromptEnglish.Index);
                else
                    pinPadEvent = Cpx58PromptAmount(_driverProperties.CashbackPromptFrench.Prompt, "", _driverProperties.CashbackPromptFrench.Index);

                // Events not listed here, Clear included, fall out of the switch and the amount
                // prompt is repeated.
                switch (pinPadEvent)
                {
                    case PINPadEvent.Success:
                        int cashbackAmount = 0;
                        // Empty input counts as no cashback (0). Otherwise the entered digits are
                        // parsed as a whole number, e.g. "500" gives 500. Non-digit text or a
                        // value above int range makes Convert.ToInt32 throw.
                        if (_securePromptInput.Length > 0)
                            cashbackAmount = Convert.ToInt32(_securePromptInput, CultureInfo.InvariantCulture);
                        this.TriggerEventLog(EventLogArgs.Level.Level2, "Cashback Amount: " + cashbackAmount);
                        PTxCore.SetCashbackAmount(cashbackAmount, _tagsObj);
                        // Unlike the other exits, a successful entry returns without clearing the
                        // display.
                        return pinPadEvent;
                    case PINPadEvent.Cancelled:
                    case PINPadEvent.Timeout:
                    case PINPadEvent.Error:
                        Cpx59ClearDisplay();
                        return pinPadEvent;
                }
            }
        }
    }
}
