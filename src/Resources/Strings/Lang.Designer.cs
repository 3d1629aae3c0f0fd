namespace VelreLor.Resources.Strings {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public static class Lang {
        private static global::System.Resources.ResourceManager _resourceManager = new global::System.Resources.ResourceManager("VelreLor.Resources.Strings.Lang", typeof(Lang).Assembly);
        
        public static string LanguagePolish {
            get {
                return _resourceManager.GetString("LanguagePolish", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[LanguagePolish]";
            }
        }
        
        public static string LanguageEnglish {
            get {
                return _resourceManager.GetString("LanguageEnglish", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[LanguageEnglish]";
            }
        }
        
        public static string LanguageGerman {
            get {
                return _resourceManager.GetString("LanguageGerman", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[LanguageGerman]";
            }
        }
        
        public static string SelectLanguageFirstMessage {
            get {
                return _resourceManager.GetString("SelectLanguageFirstMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[SelectLanguageFirstMessage]";
            }
        }
        
        public static string ConfirmButtonText {
            get {
                return _resourceManager.GetString("ConfirmButtonText", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[ConfirmButtonText]";
            }
        }
        
        public static string TitleName {
            get {
                return _resourceManager.GetString("TitleName", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[TitleName]";
            }
        }
        
        public static string SelectLanguage {
            get {
                return _resourceManager.GetString("SelectLanguage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[SelectLanguage]";
            }
        }
        
        public static string RegistrationForm {
            get {
                return _resourceManager.GetString("RegistrationForm", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[RegistrationForm]";
            }
        }
        
        public static string NameOrCompany {
            get {
                return _resourceManager.GetString("NameOrCompany", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[NameOrCompany]";
            }
        }
        
        public static string EmailAddress {
            get {
                return _resourceManager.GetString("EmailAddress", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[EmailAddress]";
            }
        }
        
        public static string SendActivationCode {
            get {
                return _resourceManager.GetString("SendActivationCode", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[SendActivationCode]";
            }
        }
        
        public static string EntryError {
            get {
                return _resourceManager.GetString("EntryError", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[EntryError]";
            }
        }
        
        public static string EmailError {
            get {
                return _resourceManager.GetString("EmailError", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[EmailError]";
            }
        }
        
        public static string SendSuccess {
            get {
                return _resourceManager.GetString("SendSuccess", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[SendSuccess]";
            }
        }
        
        public static string Error {
            get {
                return _resourceManager.GetString("Error", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[Error]";
            }
        }
        
        public static string Success {
            get {
                return _resourceManager.GetString("Success", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[Success]";
            }
        }
        
        public static string OK {
            get {
                return _resourceManager.GetString("OK", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[OK]";
            }
        }
        
        public static string SendActivationCodeAgain {
            get {
                return _resourceManager.GetString("SendActivationCodeAgain", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[SendActivationCodeAgain]";
            }
        }
        
        public static string ActivationCodeLabel {
            get {
                return _resourceManager.GetString("ActivationCodeLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[ActivationCodeLabel]";
            }
        }
        
        public static string CodeEntry {
            get {
                return _resourceManager.GetString("CodeEntry", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[CodeEntry]";
            }
        }
        
        public static string VerifyCodeButton {
            get {
                return _resourceManager.GetString("VerifyCodeButton", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[VerifyCodeButton]";
            }
        }
        
        public static string CodeError {
            get {
                return _resourceManager.GetString("CodeError", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[CodeError]";
            }
        }
        
        public static string LegalLabel {
            get {
                return _resourceManager.GetString("LegalLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[LegalLabel]";
            }
        }
        
        public static string LegalInfo {
            get {
                return _resourceManager.GetString("LegalInfo", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[LegalInfo]";
            }
        }
        
        public static string DownloadLegalError {
            get {
                return _resourceManager.GetString("DownloadLegalError", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[DownloadLegalError]";
            }
        }
        
        public static string AcceptPrivacyButton {
            get {
                return _resourceManager.GetString("AcceptPrivacyButton", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[AcceptPrivacyButton]";
            }
        }
        
        public static string AcceptEULAButton {
            get {
                return _resourceManager.GetString("AcceptEULAButton", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[AcceptEULAButton]";
            }
        }
        
        public static string DeleteSelectedFile {
            get {
                return _resourceManager.GetString("DeleteSelectedFile", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[DeleteSelectedFile]";
            }
        }
        
        public static string UploadFirmware {
            get {
                return _resourceManager.GetString("UploadFirmware", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[UploadFirmware]";
            }
        }
        
        public static string RefreshFirmwareList {
            get {
                return _resourceManager.GetString("RefreshFirmwareList", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[RefreshFirmwareList]";
            }
        }
        
        public static string FirmwarePicker {
            get {
                return _resourceManager.GetString("FirmwarePicker", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[FirmwarePicker]";
            }
        }
        
        public static string SelectFirmwareLabel {
            get {
                return _resourceManager.GetString("SelectFirmwareLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[SelectFirmwareLabel]";
            }
        }
        
        public static string DownloadButton {
            get {
                return _resourceManager.GetString("DownloadButton", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[DownloadButton]";
            }
        }
        
        public static string BaudrateLabel {
            get {
                return _resourceManager.GetString("BaudrateLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[BaudrateLabel]";
            }
        }
        
        public static string FlashSizeLabel {
            get {
                return _resourceManager.GetString("FlashSizeLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[FlashSizeLabel]";
            }
        }
        
        public static string ChipInfoLabel {
            get {
                return _resourceManager.GetString("ChipInfoLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[ChipInfoLabel]";
            }
        }
        
        public static string MacLabel {
            get {
                return _resourceManager.GetString("MacLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[MacLabel]";
            }
        }
        
        public static string CheckConnectionButton {
            get {
                return _resourceManager.GetString("CheckConnectionButton", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[CheckConnectionButton]";
            }
        }
        
        public static string PortNameEntry {
            get {
                return _resourceManager.GetString("PortNameEntry", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[PortNameEntry]";
            }
        }
        
        public static string RetryScanButton {
            get {
                return _resourceManager.GetString("RetryScanButton", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[RetryScanButton]";
            }
        }
        
        public static string ConnectionStatusLabel {
            get {
                return _resourceManager.GetString("ConnectionStatusLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[ConnectionStatusLabel]";
            }
        }
        
        public static string uploadFirmwareToDeviceLabel {
            get {
                return _resourceManager.GetString("uploadFirmwareToDeviceLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[uploadFirmwareToDeviceLabel]";
            }
        }
        
        public static string DownloadProgressTemplate {
            get {
                return _resourceManager.GetString("DownloadProgressTemplate", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[DownloadProgressTemplate]";
            }
        }
        
        public static string DownloadProgressFinish {
            get {
                return _resourceManager.GetString("DownloadProgressFinish", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[DownloadProgressFinish]";
            }
        }
        
        public static string enterComPortPrompt {
            get {
                return _resourceManager.GetString("enterComPortPrompt", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[enterComPortPrompt]";
            }
        }
        
        public static string BaudrateCheckingTemplate {
            get {
                return _resourceManager.GetString("BaudrateCheckingTemplate", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[BaudrateCheckingTemplate]";
            }
        }
        
        public static string baudrateCheckLabel {
            get {
                return _resourceManager.GetString("baudrateCheckLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[baudrateCheckLabel]";
            }
        }
        
        public static string flashSizeCheckLabel {
            get {
                return _resourceManager.GetString("flashSizeCheckLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[flashSizeCheckLabel]";
            }
        }
        
        public static string MacCheckLabel {
            get {
                return _resourceManager.GetString("MacCheckLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[MacCheckLabel]";
            }
        }
        
        public static string ChipInfoCheckLabel {
            get {
                return _resourceManager.GetString("ChipInfoCheckLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[ChipInfoCheckLabel]";
            }
        }
        
        public static string deviceDetectedLabel {
            get {
                return _resourceManager.GetString("deviceDetectedLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[deviceDetectedLabel]";
            }
        }
        
        public static string errorDuringCheckingText {
            get {
                return _resourceManager.GetString("errorDuringCheckingText", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[errorDuringCheckingText]";
            }
        }
        
        public static string infoTitle {
            get {
                return _resourceManager.GetString("infoTitle", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[infoTitle]";
            }
        }
        
        public static string windowsOnlyConnectionCheckMessage {
            get {
                return _resourceManager.GetString("windowsOnlyConnectionCheckMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[windowsOnlyConnectionCheckMessage]";
            }
        }
        
        public static string firmwareFileAddedTextTemplate {
            get {
                return _resourceManager.GetString("firmwareFileAddedTextTemplate", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[firmwareFileAddedTextTemplate]";
            }
        }
        
        public static string firmwareLoadingErrorTemplate {
            get {
                return _resourceManager.GetString("firmwareLoadingErrorTemplate", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[firmwareLoadingErrorTemplate]";
            }
        }
        
        public static string checkConnectionFirstWarning {
            get {
                return _resourceManager.GetString("checkConnectionFirstWarning", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[checkConnectionFirstWarning]";
            }
        }
        
        public static string firmwareSavedMessageTemplate {
            get {
                return _resourceManager.GetString("firmwareSavedMessageTemplate", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[firmwareSavedMessageTemplate]";
            }
        }
        
        public static string firmwareDownloadErrorMessage {
            get {
                return _resourceManager.GetString("firmwareDownloadErrorMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[firmwareDownloadErrorMessage]";
            }
        }
        
        public static string firmwareDownloadErrorTemplate {
            get {
                return _resourceManager.GetString("firmwareDownloadErrorTemplate", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[firmwareDownloadErrorTemplate]";
            }
        }
        
        public static string firmwareDownloadWindowsOnlyMessage {
            get {
                return _resourceManager.GetString("firmwareDownloadWindowsOnlyMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[firmwareDownloadWindowsOnlyMessage]";
            }
        }
        
        public static string selectFirmwareToUploadMessage {
            get {
                return _resourceManager.GetString("selectFirmwareToUploadMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[selectFirmwareToUploadMessage]";
            }
        }
        
        public static string addedLabelFragmentacLabel {
            get {
                return _resourceManager.GetString("addedLabelFragment", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[addedLabelFragment]";
            }
        }
        
        public static string firmwareUploadedMessage {
            get {
                return _resourceManager.GetString("firmwareUploadedMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[firmwareUploadedMessage]";
            }
        }
        
        public static string firmwareUploadErrorTemplate {
            get {
                return _resourceManager.GetString("firmwareUploadErrorTemplate", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[firmwareUploadErrorTemplate]";
            }
        }
        
        public static string firmwareUploadWindowsOnlyMessage {
            get {
                return _resourceManager.GetString("firmwareUploadWindowsOnlyMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[firmwareUploadWindowsOnlyMessage]";
            }
        }
        
        public static string Cp210xDriverTitle {
            get {
                return _resourceManager.GetString("Cp210xDriverTitle", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[Cp210xDriverTitle]";
            }
        }
        
        public static string Cp210xDriverNotDetectedMessage {
            get {
                return _resourceManager.GetString("Cp210xDriverNotDetectedMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[Cp210xDriverNotDetectedMessage]";
            }
        }
        
        public static string YesButtonText {
            get {
                return _resourceManager.GetString("YesButtonText", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[YesButtonText]";
            }
        }
        
        public static string NoButtonText {
            get {
                return _resourceManager.GetString("NoButtonText", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[NoButtonText]";
            }
        }
        
        public static string DriverInstalledRescanMessage {
            get {
                return _resourceManager.GetString("DriverInstalledRescanMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[DriverInstalledRescanMessage]";
            }
        }
        
        public static string ScanningReconnectThermometerMessage {
            get {
                return _resourceManager.GetString("ScanningReconnectThermometerMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[ScanningReconnectThermometerMessage]";
            }
        }
        
        public static string Cp210xDeviceNotDetectedMessage {
            get {
                return _resourceManager.GetString("Cp210xDeviceNotDetectedMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[Cp210xDeviceNotDetectedMessage]";
            }
        }
        
        public static string SpinnerAnimationErrorTemplate {
            get {
                return _resourceManager.GetString("SpinnerAnimationErrorTemplate", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[SpinnerAnimationErrorTemplate]";
            }
        }
        
        public static string DriverInstallationErrorTemplate {
            get {
                return _resourceManager.GetString("DriverInstallationErrorTemplate", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[DriverInstallationErrorTemplate]";
            }
        }
        
        public static string NoFileSelectedForDeletionMessage {
            get {
                return _resourceManager.GetString("NoFileSelectedForDeletionMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[NoFileSelectedForDeletionMessage]";
            }
        }
        
        public static string DeniedTitle {
            get {
                return _resourceManager.GetString("DeniedTitle", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[DeniedTitle]";
            }
        }
        
        public static string CannotDeleteSystemFileMessage {
            get {
                return _resourceManager.GetString("CannotDeleteSystemFileMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[CannotDeleteSystemFileMessage]";
            }
        }
        
        public static string ConfirmationTitle {
            get {
                return _resourceManager.GetString("ConfirmationTitle", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[ConfirmationTitle]";
            }
        }
        
        public static string ConfirmFileDeletionTemplate {
            get {
                return _resourceManager.GetString("ConfirmFileDeletionTemplate", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[ConfirmFileDeletionTemplate]";
            }
        }
        
        public static string FileDeletedMessage {
            get {
                return _resourceManager.GetString("FileDeletedMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[FileDeletedMessage]";
            }
        }
        
        public static string FileDeletionErrorTemplate {
            get {
                return _resourceManager.GetString("FileDeletionErrorTemplate", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[FileDeletionErrorTemplate]";
            }
        }
        
        public static string FileDoesNotExistMessage {
            get {
                return _resourceManager.GetString("FileDoesNotExistMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[FileDoesNotExistMessage]";
            }
        }
        
        public static string NoFilesFoundMessage {
            get {
                return _resourceManager.GetString("NoFilesFoundMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[NoFilesFoundMessage]";
            }
        }
        
        public static string firmwareUploadErrorMessage {
            get {
                return _resourceManager.GetString("firmwareUploadErrorMessage", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[firmwareUploadErrorMessage]";
            }
        }
        
        public static string SendSuccessAgain {
            get {
                return _resourceManager.GetString("SendSuccessAgain", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[SendSuccessAgain]";
            }
        }
        
        public static string ActivationCodeActivated {
            get {
                return _resourceManager.GetString("ActivationCodeActivated", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[ActivationCodeActivated]";
            }
        }
        
        public static string NewAccount {
            get {
                return _resourceManager.GetString("NewAccount", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[NewAccount]";
            }
        }
        
        public static string CodeSent {
            get {
                return _resourceManager.GetString("CodeSent", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[CodeSent]";
            }
        }
        
        public static string FailedConnect {
            get {
                return _resourceManager.GetString("FailedConnect", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[FailedConnect]";
            }
        }
        
        public static string ServerErrorReturn {
            get {
                return _resourceManager.GetString("ServerErrorReturn", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[ServerErrorReturn]";
            }
        }
        
        public static string CodeCorrect {
            get {
                return _resourceManager.GetString("CodeCorrect", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[CodeCorrect]";
            }
        }
        
        public static string CodeExpired {
            get {
                return _resourceManager.GetString("CodeExpired", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[CodeExpired]";
            }
        }
        
        public static string CheckConnectionLabel {
            get {
                return _resourceManager.GetString("CheckConnectionLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[CheckConnectionLabel]";
            }
        }
        
        public static string BackupFirmware {
            get {
                return _resourceManager.GetString("BackupFirmware", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[BackupFirmware]";
            }
        }
        
        public static string StepButtonLabel {
            get {
                return _resourceManager.GetString("StepButtonLabel", global::System.Globalization.CultureInfo.CurrentUICulture) ?? "[StepButtonLabel]";
            }
        }
    }
}
