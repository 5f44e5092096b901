using Infrastructure.Common.Models;
using Infrastructure.Common.Utilities;
using System.Text;

namespace POSSlipBuilder.Unformatted
{
    /// <summary>
    /// The text layout shared by the slips: 40 columns, a heading, and label/amount lines.
    /// </summary>
    internal class SlipText
    {
        private const int cWidth = 40;
        private readonly StringBuilder mText = new StringBuilder();

        /// <summary>Starts a slip with its title, the terminal, the user and the time it was built.</summary>
        internal SlipText(string pTitle, SdhTerminalModel pTerminal, string pUserName)
        {
            Line(pTitle);
            if (pTerminal != null)
                Line("Terminal: " + pTerminal.TermName);
            if (!string.IsNullOrEmpty(pUserName))
                Line("User: " + pUserName);
            Line("Date: " + Methods.GetCurrentDate().ToString("dd/MM/yyyy HH:mm"));
            Rule();
        }

        internal SlipText Line(string pText)
        {
            mText.AppendLine(pText);
            return this;
        }

        /// <summary>A label with an amount aligned to the right edge.</summary>
        internal SlipText Amount(string pLabel, decimal pAmount)
        {
            string lAmount = pAmount.ToString("0.00");
            return Line(pLabel.PadRight(cWidth - lAmount.Length - 1) + " " + lAmount);
        }

        internal SlipText Rule()
        {
            return Line(new string('-', cWidth));
        }

        public override string ToString()
        {
            return mText.ToString();
        }
    }
}
