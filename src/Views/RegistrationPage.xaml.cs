/*
 * Registers or re-verifies a user by email against a backend, then confirms the emailed activation
 * code. The send handler first asks the server whether the address exists: a verified account goes
 * straight to ConnectingPage, an unverified one gets a new code, and an unknown one is registered.
 * After a code goes out, the code-entry controls appear and a 30-second countdown blocks
 * resending. The verify handler posts the code and moves to ConnectingPage on success. The
 * countdown timer and seconds counter are the only state the two handlers and the timer callback
 * share.
 */
using VelreLor.Resources.Strings;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Timers;
using Timer = System.Timers.Timer;

namespace VelreLor.Views
{
    public partial class RegistrationPage : ContentPage
    {
        /// <summary>
        /// Drives the resend countdown; it is replaced on each successful send and stopped, not
        /// disposed, when the countdown ends or verification finishes.
        /// </summary>
        private Timer? _countdownTimer;
        /// <summary>
        /// Counted down by the timer callback and reset to 30 on every successful send.
        /// </summary>
        private int _secondsRemaining;

        public RegistrationPage(bool acceptPrivacyCheck, bool acceptEULACheck)
        {
            // Must run before the assignments below, because it creates the named controls they
            // write to.
            InitializeComponent();

            // Inicjalizacja tekstów lokalizacyjnych
            RegistrationForm.Text = Lang.RegistrationForm;
            NameOrCompany.Placeholder = Lang.NameOrCompany;
            EmailAddress.Placeholder = Lang.EmailAddress;
            SendActivationCode.Text = Lang.SendActivationCode;
            ActivationCodeLabel.Text = Lang.ActivationCodeLabel;
            CodeEntry.Placeholder = Lang.CodeEntry;
            VerifyCodeButton.Text = Lang.VerifyCodeButton;
        }

        /// <summary>
        /// Sends the check request, then at most one more request (resend or register) on the same
        /// client, and finally reveals the code controls and starts the countdown.
        /// </summary>
        private async void OnSendCodeClicked(object sender, EventArgs e)
        {
            string name = NameOrCompany.Text?.Trim() ?? "";
            string email = EmailAddress.Text?.Trim() ?? "";

            // A null Text was turned into "" above, so missing and blank fields are both rejected
            // here.
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(email))
            {
                await DisplayAlert(Lang.Error, Lang.EntryError, Lang.OK);
                return;
            }
            //Email validation
            if (!email.Contains("@") || !email.Contains("."))
            {
                // Reached when the address has no '@' or no '.' anywhere, so "a@b" is rejected
                // while "x.y@z" passes; no other format rule is applied.
                await DisplayAlert(Lang.Error, Lang.EmailError, Lang.OK);
                return;
            }

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // Set on the default headers, so every request sent through this client
                    // carries the bearer token.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "<API_TOKEN>");

                    var checkPayload = new { email };
                    StringContent checkContent = new StringContent(
                        JsonSerializer.Serialize(checkPayload),
                        Encoding.UTF8,
                        "application/json");

                    HttpResponseMessage checkResponse = await client.PostAsync("https://app-backend.example/api/check", checkContent);
                    // The body is read before the status check but is parsed only when the status
                    // is a success.
                    string checkJson = await checkResponse.Content.ReadAsStringAsync();

                    if (!checkResponse.IsSuccessStatusCode)
                    {
                        await DisplayAlert(Lang.Error, Lang.ServerErrorReturn + " " + checkResponse.StatusCode, Lang.OK);
                        return;
                    }

                    // Case-insensitive matching lets lowercase JSON keys such as "exists" bind to
                    // the Pascal-case properties.
                    var options = new System.Text.Json.JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    };
                    CheckEmailResponse? checkResult = JsonSerializer.Deserialize<CheckEmailResponse>(checkJson, options);

                    // Comparing with true also covers a null result (for example a body of
                    // "null"), which falls through to registration like an unknown address; absent
                    // fields deserialize as false.
                    if (checkResult?.Exists == true)
                    {
                        // A verified account skips the code step and leaves the countdown
                        // untouched.
                        if (checkResult.Verified)
                        {
                            await DisplayAlert(Lang.infoTitle, Lang.ActivationCodeActivated, Lang.OK);
                            await Navigation.PushAsync(new ConnectingPage(name, email));
                            return;
                        }

                        // konto istnieje, ale niezweryfikowane - ponowna wysyłka kodu
                        var sendPayload = new { email, lang = Microsoft.Maui.Storage.Preferences.Get("app_lang", "en") };
                        // The payload carries the stored app_lang preference, or "en" when none is
                        // saved.
                        StringContent sendContent = new StringContent(
                            JsonSerializer.Serialize(sendPayload),
                            Encoding.UTF8,
                            "application/json");

                        HttpResponseMessage sendResponse = await client.PostAsync("https://app-backend.example/api/verify/send", sendContent);

                        if (!sendResponse.IsSuccessStatusCode)
                        {
                            await DisplayAlert(Lang.Error, Lang.ServerErrorReturn + " " + sendResponse.StatusCode, Lang.OK);
                            return;
                        }

                        // After this, control falls through to the same code-entry and countdown
                        // setup used after registration.
                        await DisplayAlert(Lang.CodeSent, Lang.SendSuccessAgain, Lang.OK);
                    }
                    else
                    {
                        // konta nie ma – rejestracja
                        var registerPayload = new
                        {
                            email,
                            name,
                            lang = Microsoft.Maui.Storage.Preferences.Get("app_lang", "en"),
                            locale = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName
                        };
                        // The stored app language and the device culture are sent separately and
                        // can differ, for example lang "en" with locale "pl".
                        StringContent registerContent = new StringContent(
                            JsonSerializer.Serialize(registerPayload),
                            Encoding.UTF8,
                            "application/json");

                        HttpResponseMessage registerResponse = await client.PostAsync("https://app-backend.example/api/register", registerContent);

                        if (!registerResponse.IsSuccessStatusCode)
                        {
                            await DisplayAlert(Lang.Error, Lang.ServerErrorReturn + " " + registerResponse.StatusCode, Lang.OK);
                            return;
                        }
                        await DisplayAlert(Lang.NewAccount, Lang.SendSuccess, Lang.OK);
                    }

                    // UI: pokaż pole kodu i zacznij odliczanie
                    ActivationCodeLabel.IsVisible = true;
                    CodeEntry.IsVisible = true;
                    VerifyCodeButton.IsVisible = true;
                    Spinner.IsVisible = true;

                    // Resending stays disabled until the countdown ends; at this point the button
                    // reads the resend text followed by "30s".
                    SendActivationCode.IsEnabled = false;
                    _secondsRemaining = 30;
                    SendActivationCode.Text = $"{Lang.SendActivationCodeAgain} {_secondsRemaining}s";

                    // Disposing the previous timer keeps two timers from decrementing the same
                    // counter after a second send.
                    _countdownTimer?.Dispose();
                    // Fires every 1000 ms and keeps firing until Stop is called.
                    _countdownTimer = new Timer(1000);
                    _countdownTimer.Elapsed += CountdownTimerElapsed;
                    _countdownTimer.Start();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(Lang.Error, Lang.FailedConnect + " " + ex.Message, Lang.OK);
            }
        }

        /// <summary>
        /// Elapsed runs on a pool thread, so all work is posted to the main thread, where the
        /// counter and controls are touched.
        /// </summary>
        private void CountdownTimerElapsed(object? sender, ElapsedEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Starting from 30, ticks one to 29 show 29s down to 1s; the thirtieth tick
                // reaches 0 and takes the else branch.
                _secondsRemaining--;
                if (_secondsRemaining > 0)
                {
                    SendActivationCode.Text = $"{Lang.SendActivationCodeAgain} {_secondsRemaining}s";
                }
                else
                {
                    // The button becomes clickable again with plain resend text, and the spinner
                    // is hidden.
                    _countdownTimer?.Stop();
                    SendActivationCode.Text = Lang.SendActivationCodeAgain;
                    SendActivationCode.IsEnabled = true;
                    Spinner.IsVisible = false;
                }
            });
        }

        /// <summary>
        /// Posts the email and code; name and email are read from the fields at click time, not
        /// kept from the send step.
        /// </summary>
        private async void OnVerifyCodeClicked(object sender, EventArgs e)
        {
            string? code = CodeEntry.Text?.Trim();
            string email = EmailAddress.Text?.Trim() ?? "";
            string name = NameOrCompany.Text?.Trim() ?? "";

            if (string.IsNullOrWhiteSpace(code))
            {
                await DisplayAlert(Lang.Error, Lang.CodeError, Lang.OK);
                return;
            }

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "<API_TOKEN>");
                    var payload = new { email, code };

                    StringContent content = new StringContent(
                        System.Text.Json.JsonSerializer.Serialize(payload),
                        Encoding.UTF8,
                        "application/json");

                    HttpResponseMessage response = await client.PostAsync("https://app-backend.example/api/verify", content);
                    // Every non-success status is reported with the expired-code message, whatever
                    // the server's reason.
                    if (response.IsSuccessStatusCode)
                    {
                        await DisplayAlert(Lang.Success, Lang.CodeCorrect, Lang.OK);
                        // Zatrzymaj licznik
                        _countdownTimer?.Stop();
                        // The countdown was stopped just before, so it no longer updates this page
                        // after navigation.
                        await Navigation.PushAsync(new ConnectingPage(name, email));
                    }
                    else
                    {
                        await DisplayAlert(Lang.Error, Lang.CodeExpired, Lang.OK);
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(Lang.Error, ex.Message, Lang.OK);
                // The countdown is stopped after an exception, so the resend button stays disabled
                // until another send.
                _countdownTimer?.Stop();
            }
        }

        /// <summary>
        /// Shape of the check response; only these two flags are read from it.
        /// </summary>
        public class CheckEmailResponse
        {
            public bool Exists { get; set; }
            public bool Verified { get; set; }
        }
    }
}
