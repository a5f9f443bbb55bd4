/*
 * Accepts the bound text only if every non-blank line is a well-formed absolute URI, and returns a
 * localized error otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace TrackBack.View.Validationrules
{
    /// <summary>
    /// Validation rule for the url(s) meant to start the crawling process.
    /// </summary>
    class CheckUriRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // A value that is not a string throws InvalidCastException here, outside the try
            // block.
            String url = (String)value;
            bool invalidFormat = false;

            if (url == null)
                return new ValidationResult(false, Localization.Resource.Dictionary.URLBoxTooltip);
            if (url.Equals(""))
                return new ValidationResult(false, Localization.Resource.Dictionary.URLBoxTooltip);
            try
            {   
                //Test, wheather the urls given are well formed              
                String[] urlStrings = url.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < urlStrings.Length; i++)
                {
                    if (!Uri.IsWellFormedUriString(urlStrings[i], UriKind.Absolute))                       
                    {                        
                        invalidFormat = true;
                    }
                }
            }
            catch (Exception ex)
            {                
                // The exception text is appended to the localized message.
                return new ValidationResult(false, Localization.Resource.Dictionary.IllegalCharacter
                    + ex.Message);
            }
            if (invalidFormat)
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.URLBoxError);
            }
            else
                return new ValidationResult(true, null);
        }
    }
}
