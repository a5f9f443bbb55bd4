/*
 * Accepts a string only if Int32.Parse reads it as a whole number of 1 or more; anything else
 * gives an invalid result with a localized message. For example, "5" passes, "0" and "-3" give
 * EnterNatural, "abc" gives NoDigitString, and "3000000000" gives NumberOverflow.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace TrackBack.View.Validationrules
{
    /*This class describes a validation rule for UI-elements. It ensures that only elements of type int with value > 0 are passed in the associated elements.*/
    internal class IsNaturalNumericRule : ValidationRule
    {
        public IsNaturalNumericRule() : base()
        {
        }
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The cast sits outside the try block, so its failure is not turned into a validation
            // message.
            String data = (String)value;
            int number;
            bool isNegative = false;
            // An empty string is rejected here. A null string reaches Int32.Parse, and its
            // ArgumentNullException maps to the same message.
            if (data != null && data.Equals(""))
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.EnterNatural);
            }
            try
            {
                // Parse uses the current culture rather than the cultureInfo argument, and it
                // allows surrounding whitespace and a sign, so " 7 " passes.
                number = Int32.Parse(data);
                if (number < 1)
                {
                    isNegative = true;
                }
            }
            catch (OverflowException)
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.NumberOverflow);
            }
            catch (ArgumentNullException)
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.EnterNatural);
            }
            catch (FormatException)
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.NoDigitString);
            }
            catch (Exception e)
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.IllegalCharacter + e.Message);
            }
            // The range check runs after the try block, so values below 1 get their own message,
            // separate from parse failures.
            if (isNegative)
            {
                return new ValidationResult(false, Localization.Resource.Dictionary.EnterNatural);
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
