namespace Lorronix.Player.Library.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class Form_ResXGenerator {
        /// <summary>
        ///   Looks up a localized string similar to The field {0} is required..
        /// </summary>
        public static string RequiredFieldError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("The field {0} is required.","El campo {0} es obligatorio.","{0} eremua derrigorrezkoa da.");

        /// <summary>
        ///   Looks up a localized string similar to The field {0} must be a valid executable file name..
        /// </summary>
        public static string InvalidExeFileNameError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("The field {0} must be a valid executable file name.","El campo {0} debe ser un nombre de archivo ejecutable válido.","{0} eremua baliozko fitxategi exekutagarri baten izena izan behar da.");

        /// <summary>
        ///   Looks up a localized string similar to {0} and {1} do not match..
        /// </summary>
        public static string CompareError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("{0} and {1} do not match.","{0} y {1} no concuerdan.","{0} eta {1} ez datoz bat.");

        /// <summary>
        ///   Looks up a localized string similar to The field {0} must be a valid email address..
        /// </summary>
        public static string EmailAddressError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("The field {0} must be a valid email address.","El campo {0} debe ser una dirección de correo valida.","{0} eremua baliozko helbide elektronikoa izan behar da.");

        /// <summary>
        ///   Looks up a localized string similar to The field {0} must be a string with a minimum length of {1}..
        /// </summary>
        public static string MinLengthError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("The field {0} must be a string with a minimum length of {1}.","El campo {0} debe ser una cadena de texto de longitud mínima {1}.","{0} eremua gutxieneko luzera {1} duen testua izan behar da.");

        /// <summary>
        ///   Looks up a localized string similar to The field {0} must be a string with a maximum length of {1}..
        /// </summary>
        public static string MaxLengthError => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("The field {0} must be a string with a maximum length of {1}.","El campo {0} debe ser una cadena de texto de longitud máxima {1}.","{0} eremua gehienez luzera {1} duen testua izan behar da.");

        /// <summary>
        ///   Looks up a localized string similar to One or more fields have an error. Please check and try again..
        /// </summary>
        public static string ErrorSummary => Aigamo.ResXGenerator.Helpers.GetString_3082_1069("One or more fields have an error. Please check and try again.","Algún campo tiene un error. Compruébalo y vuelve a intentarlo.","Eremuren batek akatsa du. Egiaztatu eta saiatu berriz mesedez.");
    }
}
