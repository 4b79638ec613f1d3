using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace NetGuardClient.Enums
{
    [Serializable]
    public enum MessageEnum
    {
        /// <Summary>
        /// Brak informacji o numerach licencji.
        /// No license number information.
        /// </Summary>
        [Display(Name = "Brak informacji o numerach licencji.\nNo license number information.")]
        [XmlEnum(Name = "0")]
        cNoLicenseInfo,

        /// <Summary>
        /// Licencja jest nieaktywna.
        /// The license is inactive.
        /// </Summary>
        [Display(Name = "Licencja jest nieaktywna.\nThe license is inactive.")]
        [XmlEnum(Name = "1")]
        cLicenseInactive,

        /// <Summary>
        /// Nieprawidłowy numer licencji, klucz lub brak uprawnień do tego produktu.
        /// Invalid license number, key or no entitlement for this product.
        /// </Summary>
        [Display(
            Name = "Nieprawidłowy numer licencji, klucz lub brak uprawnień do tego produktu.\nInvalid license number, key or no entitlement for this product.")]
        [XmlEnum(Name = "2")]
        cBadLicenseKeyOrProduct,

        /// <Summary>
        /// Wystąpił błąd przy sprawdzaniu uprawnień.
        /// There was an error checking permissions.
        /// </Summary>
        [Display(Name = "Wystąpił błąd przy sprawdzaniu uprawnień.\nThere was an error checking permissions.")]
        [XmlEnum(Name = "3")]
        cValidationError,

        /// <Summary>
        /// Nie można przedłużyć sesji dla programu.
        /// The session for the program could not be extended.
        /// </Summary>
        [Display(Name = "Nie można przedłużyć sesji dla programu.\nThe session for the program could not be extended.")]
        [XmlEnum(Name = "4")]
        cCannotExtendSession,

        /// <Summary>
        /// Brak licencji w bazie danych.
        /// No license in database.
        /// </Summary>
        [Display(Name = "Brak licencji w bazie danych.\nNo license in database.")]
        [XmlEnum(Name = "5")]
        cMissingLicense,

        /// <Summary>
        /// Licencja jest przypisana do innego stanowiska.
        /// The license is assigned to another seat.
        /// </Summary>
        [Display(Name = "Licencja jest przypisana do innego stanowiska.\nThe license is assigned to another seat.")]
        [XmlEnum(Name = "6")]
        cLicenseForAnotherApplication,

        /// <Summary>
        /// Rejestracja programu została zakończona pomyślnie.
        /// Program registration has been completed successfully.
        /// </Summary>
        [Display(
            Name = "Rejestracja programu została zakończona pomyślnie.\nProgram registration has been completed successfully.")]
        [XmlEnum(Name = "7")]
        cRegisterSuccessful,

        /// <Summary>
        /// Wystąpił błąd podczas rejestrowania licencji.
        /// An error occurred while registering the license.
        /// </Summary>
        [Display(Name = "Wystąpił błąd podczas rejestrowania licencji.\nAn error occurred while registering the license.")]
        [XmlEnum(Name = "8")]
        cRegisterError,

        /// <Summary>
        /// Licencja została wyrejestrowana poprawnie.
        /// The license has been successfully unregistered.
        /// </Summary>
        [Display(Name = "Licencja została wyrejestrowana poprawnie.\nThe license has been successfully unregistered.")]
        [XmlEnum(Name = "9")]
        cDeregisterSuccessful,

        /// <Summary>
        /// Brak licencji do wyrejestrowania.
        /// No license to unregister.
        /// </Summary>
        [Display(Name = "Brak licencji do wyrejestrowania.\nNo license to unregister.")]
        [XmlEnum(Name = "10")]
        cNoLicenseForDeregister,

        /// <Summary>
        /// Dostęp do licencji został zajęty przez inną aplikację.
        /// License access has been claimed by another application.
        /// </Summary>
        [Display(
            Name = "Dostęp do licencji został zajęty przez inną aplikację.\nLicense access has been claimed by another application.")]
        [XmlEnum(Name = "11")]
        cLicenseAccessBusy,

        /// <Summary>
        /// Wystąpił błąd podczas logowania.
        /// An error occurred while logging in.
        /// </Summary>
        [Display(Name = "Wystąpił błąd podczas logowania.\nAn error occurred while logging in.")]
        [XmlEnum(Name = "12")]
        cLoginError,

        /// <Summary>
        /// Sesja została przedłużona pomyślnie.
        /// Session successfully extended.
        /// </Summary>
        [Display(Name = "Sesja została przedłużona pomyślnie.\nSession successfully extended.")]
        [XmlEnum(Name = "13")]
        cSessionExtendSuccessful,

        /// <Summary>
        /// Pomyślnie zalogowano.
        /// Successfully logged in.
        /// </Summary>
        [Display(Name = "Pomyślnie zalogowano.\nSuccessfully logged in.")]
        [XmlEnum(Name = "14")]
        cLoginSuccessful,

        /// <Summary>
        /// Wykorzystano maksymalną ilość sesji dla tej licencji.
        /// The maximum number of sessions for this license has been used.
        /// </Summary>
        [Display(
            Name = "Wykorzystano maksymalną ilość sesji dla tej licencji.\nThe maximum number of sessions for this license has been used.")]
        [XmlEnum(Name = "15")]
        cSessionLimitHit,

        /// <Summary>
        /// Pomyślnie wylogowano.
        /// Successfully logged out.
        /// </Summary>
        [Display(Name = "Pomyślnie wylogowano.\nSuccessfully logged out.")]
        [XmlEnum(Name = "16")]
        cLogoutSuccessful,

        /// <Summary>
        /// Błąd podczas wylogowywania.
        /// Error logging out.
        /// </Summary>
        [Display(Name = "Błąd podczas wylogowywania.\nError logging out.")]
        [XmlEnum(Name = "17")]
        cLogutError,

        /// <Summary>
        /// Brak sesji do wylogowania.
        /// There are no sessions to log out.
        /// </Summary>
        [Display(Name = "Brak sesji do wylogowania.\nThere are no sessions to log out.")]
        [XmlEnum(Name = "18")]
        cNoSessionForLogout,

        /// <Summary>
        /// Nieprawidłowy czas klienta, różnica czasów klienta i serwera wynosi: {0}.
        /// Invalid client time, difference between client and server times is: {0}.
        /// </Summary>
        [Display(
            Name = "Nieprawidłowy czas klienta, różnica czasów klienta i serwera wynosi: {0}.\nInvalid client time, difference between client and server times is: {0}.")]
        [XmlEnum(Name = "19")]
        cTimeDifferenceTooBig,

        /// <Summary>
        /// Program nie jest zarejestrowany w systemie NetGuard.
        /// The program is not registered in the NetGuard system.
        /// </Summary>
        [Display(Name = "Program nie jest zarejestrowany w systemie NetGuard.\nThe program is not registered in the NetGuard system.")]
        [XmlEnum(Name = "20")]
        cMissingKeyFile,

        /// <Summary>
        /// Program nie jest zarejestrowany w systemie NetGuard.
        /// Zarejestruj program w oknie "Ochrona programu"..
        /// The program is not registered in the NetGuard system.
        /// Register the program in the "Program protection" window.
        /// </Summary>
        [Display(
            Name =
                "Program nie jest zarejestrowany w systemie NetGuard.\nZarejestruj program w oknie \"Ochrona programu\"..\nThe program is not registered in the NetGuard system.\nRegister the program in the \"Program protection\" window.")]
        [XmlEnum(Name = "21")]
        cMissingKeyFileDelphi,

        /// <summary>
        /// cNone has value 22, not 0, so it is never the default of an unset MessageEnum field. It
        /// has to be chosen explicitly to mean that no message applies. Its Display name carries no
        /// text in either language, and it has no summary. Any code that shows the Display text for
        /// every member should expect nothing to come back for this one.
        /// </summary>
        [Display(Name = "")]
        [XmlEnum(Name = "22")]
        cNone,

        /// <Summary>
        /// Brak polaczenia z serwerem NetGuard.
        /// No connection to the NetGuard server.
        /// </Summary>
        [Display(Name = "Brak polaczenia z serwerem NetGuard.\nNo connection to the NetGuard server.")]
        [XmlEnum(Name = "23")]
        cNoResponse,

        /// <Summary>
        /// Brak wpisu sesji.
        /// No session entry.
        /// </Summary>
        [Display(Name = "Brak wpisu sesji.\nNo session entry.")]
        [XmlEnum(Name = "24")]
        cNoSessionEntry,

        /// <Summary>
        /// Rozpoczęto pracę offline: {0}.
        /// Offline started: {0}.
        /// </Summary>
        [Display(Name = "Rozpoczęto pracę offline: {0}.\nOffline started: {0}.")]
        [XmlEnum(Name = "25")]
        cOfflineWork,

        /// <Summary>
        /// Wystąpił błąd.
        /// An error occured.
        /// </Summary>
        [Display(Name = "Wystąpił błąd.\nAn error occured.")]
        [XmlEnum(Name = "26")]
        cError,

        /// <Summary>
        /// Wystąpił błąd podczas pobierania informacji o sesjach.
        /// An error occurred while retrieving session information.
        /// </Summary>
        [Display(
            Name = "Wystąpił błąd podczas pobierania informacji o sesjach.\nAn error occurred while retrieving session information.")]
        [XmlEnum(Name = "27")]
        cGetSessionsError,

        /// <Summary>
        /// Wystąpił błąd podczas pobierania informacji o licencjach.
        /// An error occurred while retrieving license information.
        /// </Summary>
        [Display(
            Name = "Wystąpił błąd podczas pobierania informacji o licencjach.\nAn error occurred while retrieving license information.")]
        [XmlEnum(Name = "28")]
        cGetLicensesError,

        /// <Summary>
        /// Wystąpił błąd podczas pobierania statystyk.
        /// An error occurred while downloading statistics.
        /// </Summary>
        [Display(
            Name = "Wystąpił błąd podczas pobierania statystyk.\nAn error occurred while downloading statistics.")]
        [XmlEnum(Name = "29")]
        cStatisticsError,

        /// <Summary>
        /// Wystąpił błąd podczas usuwania sesji.
        /// An error occurred while deleting the session.
        /// </Summary>
        [Display(
            Name = "Wystąpił błąd podczas usuwania sesji.\nAn error occurred while deleting the session.")]
        [XmlEnum(Name = "30")]
        cKillSessionError,

        /// <Summary>
        /// Błędny parametr.
        /// Wrong parameter.
        /// </Summary>
        [Display(
            Name = "Błędny parametr.\nWrong parameter.")]
        [XmlEnum(Name = "31")]
        cArgumentError,

        /// <Summary>
        /// Wystąpił błąd w trakcie przekierowywania żądania.
        /// An error occurred while redirecting your request.
        /// </Summary>
        [Display(
            Name = "Wystąpił błąd w trakcie przekierowywania żądania.\nAn error occurred while redirecting your request.")]
        [XmlEnum(Name = "32")]
        cRedirectError,

        /// <Summary>
        /// Serwer do którego przekierowano żądanie nie odpowiada.
        /// The server to which the request was redirected is not responding.
        /// </Summary>
        [Display(
            Name = "Serwer do którego przekierowano żądanie nie odpowiada.\nThe server to which the request was redirected is not responding.")]
        [XmlEnum(Name = "33")]
        cRedirectNoResponse,

         /// <Summary>
        /// Brak dostępu do katalogu danego użytkownika.
        /// The user's directory cannot be accessed.
        /// </Summary>
         [Display(
            Name = "Brak dostępu do katalogu danego użytkownika. Upewnij się, że aplikacja posiada uprawnienia administratora.\nThe user's directory cannot be accessed. Make sure the application has administrator privileges.")]
         [XmlEnum(Name = "34")]
         cDirectoryinaccessible,

        /// <Summary>
        /// Dodatkowe informacje:.
        /// Additional information:.
        /// </Summary>
         [Display(
             Name = "Dodatkowe informacje: {0}.\nAdditional information: {0}.")]
         [XmlEnum(Name = "35")]
         cCustomMessage
    }
}
