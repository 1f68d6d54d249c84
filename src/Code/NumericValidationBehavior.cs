/*
 * Restricts an Entry's text to digits. It watches each text change and drops the last character
 * whenever the new text holds a non-digit.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace StoreExecution.Code
{
    public class NumericValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                // Setting Text fires this handler again, so "a12" shrinks to "a1", then "a", then
                // empty. Whitespace-only text is left alone.
                bool isValid = args.NewTextValue.ToCharArray().All(x => char.IsDigit(x));
                ((Entry)sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }
    }
}
