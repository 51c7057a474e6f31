using System.Windows.Forms;

namespace RoboSync
{
	/// <summary>
	/// Shows Message; ShowDialog returns the DialogResult of the button pressed.
	/// </summary>
	public partial class MessageDialog : Form
	{
		public MessageDialog()
		{
			this.InitializeComponent();
		}

		public string Message
		{
			get { return label1.Text; }
			set { label1.Text = value; }
		}
	}
}
