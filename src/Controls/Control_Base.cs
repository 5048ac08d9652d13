using System;
using System.Drawing;
using System.Windows.Forms;

namespace LordaVo.BitmapHelper.Controls
{
    /// <summary>
    /// Base of every settings panel: rows of a label and a control, one below the other.
    /// </summary>
    public class Control_Base : UserControl
    {
        private int m_Top = 4;

        /// <summary>
        /// Adds the label and the control as the next row.
        /// </summary>
        protected T AddRow<T>(string label, T control) where T : Control
        {
            Controls.Add(new Label { Text = label, Location = new Point(4, m_Top + 3), AutoSize = true });
            control.Location = new Point(110, m_Top);
            control.Width = 160;
            Controls.Add(control);
            m_Top += control.Height + 6;
            Size = new Size(280, m_Top);
            return control;
        }

        /// <summary>
        /// Adds a number row that starts at value and hands each change to changed.
        /// </summary>
        protected NumericUpDown AddNumber(string label, decimal min, decimal max, decimal value, Action<decimal> changed)
        {
            var number = AddRow(label, new NumericUpDown { Minimum = min, Maximum = max, Value = value });
            number.ValueChanged += (sender, e) => changed(number.Value);
            return number;
        }
    }
}
