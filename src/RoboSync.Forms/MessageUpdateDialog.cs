using System.Windows.Forms;

namespace RoboSync
{
	/// <summary>
	/// Shows Message; ShowDialog returns the DialogResult of the button pressed.
	/// </summary>
	public partial class MessageUpdateDialog : Form
	{
		public MessageUpdateDialog()
		{
			this.InitializeComponent();
		}

		public string Message
		{
			get { return label1.Text; }
			set { label1.Text = value; }
		}

		/// <summary>
		/// True when the user ticked not to be asked about versions again.
		/// </summary>
		public bool Flag
		{
			get { return checkBox1.Checked; }
		}
	}
}
