using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Lannetra.Components.BalloonControls.MarkdownLabel
{
	/// <summary>
	/// Fixes auto scrolling flickering problem when control is disabled
	/// </summary>
	public class RichTextBoxEx : System.Windows.Forms.RichTextBox
	{
		/// <summary>
		/// The control to get the focus when the main control gets the focus
		/// </summary>
		private System.Windows.Forms.Button _focusSubstituteControl = null;

		private bool _labelMode;

		/// <summary>
		/// The parent whose back color the control follows in label mode
		/// </summary>
		private Control _backColorParent;

		public RichTextBoxEx()
			: base()
		{
			GotFocus += new EventHandler(richTextBoxEx_GotFocus);
			ParentChanged += new EventHandler(richTextLabel_ParentChanged);
			ReadOnlyChanged += new EventHandler(richTextBoxEx_ReadOnlyChanged);
			// Reads Handle through HideCaret, so the window handle is created here. With no parent
			// yet, the back color becomes SystemColors.Control.
			LabelMode = true;
		}

		private void richTextBoxEx_ReadOnlyChanged(object sender, EventArgs e)
		{
			if (!ReadOnly)
			{
				// Clearing ReadOnly leaves label mode; setting it again does not re-enter it.
				LabelMode = false;
			}
		}

		private void richTextLabel_ParentChanged(object sender, EventArgs e)
		{
			changeHandleFocus();
		}

		private void richTextBoxEx_GotFocus(object sender, EventArgs e)
		{
			if (_focusSubstituteControl != null)
			{
				// Focus goes to the hidden button, so the caret and selection never show in the
				// text.
				_focusSubstituteControl.Focus();
			}
		}

		[Category("Behavior")]
		[Description("If true, prevents the control from scrolling and flickering if it gets the focus")]
		[DefaultValue(true)]
		public bool LabelMode
		{
			get { return _labelMode; }
			set
			{
				_labelMode = value;
				if (value)
				{
					HideCaret(Handle);
					ReadOnly = true;
					if (!DesignMode)
					{
						BorderStyle = BorderStyle.None;
						if (Parent != null)
						{
							BackColor = Parent.BackColor;
							// Removed first, so setting label mode again adds no second handler.
							Parent.BackColorChanged -= new EventHandler(Parent_BackColorChanged);
							Parent.BackColorChanged += new EventHandler(Parent_BackColorChanged);
							_backColorParent = Parent;
						}
						else
						{
							BackColor = SystemColors.Control;
						}
						ParentChanged -= new EventHandler(RichTextBoxEx_ParentChanged);
						ParentChanged += new EventHandler(RichTextBoxEx_ParentChanged);
					}
					else
					{
						if (string.IsNullOrWhiteSpace(Text))
						{
							Text = "Default Text";
						}
						BorderStyle = BorderStyle.FixedSingle;
					}
				}
				else
				{
					if (Parent != null)
					{
						// A new delegate with the same target and method equals the subscribed
						// one, so this removes it.
						Parent.BackColorChanged -= new EventHandler(Parent_BackColorChanged);
					}
				}
				changeHandleFocus();
			}
		}

		private void RichTextBoxEx_ParentChanged(object sender, EventArgs e)
		{
			// The former parent no longer colors the control; a new parent gives it its color.
			if (_backColorParent != null)
			{
				_backColorParent.BackColorChanged -= new EventHandler(Parent_BackColorChanged);
				_backColorParent = null;
			}
			if (LabelMode && Parent != null)
			{
				BackColor = Parent.BackColor;
				Parent.BackColorChanged += new EventHandler(Parent_BackColorChanged);
				_backColorParent = Parent;
			}
		}

		private void Parent_BackColorChanged(object sender, EventArgs e)
		{
			BackColor = Parent.BackColor;
		}
		/// <summary>
		/// creates a invisible control with the focus after this control
		/// </summary>
		private void changeHandleFocus()
		{
			if (Parent != null)
			{
				if (_labelMode)
				{
					createFocusSubstControl();
				}
				else
				{
					destroyFocusSubstControl();
				}
			}
		}

		private void createFocusSubstControl()
		{
			if (_focusSubstituteControl == null)
			{
				// The button is created only once per control and added to the parent.
				_focusSubstituteControl = new System.Windows.Forms.Button();
				_focusSubstituteControl.Visible = true;
				Parent.Controls.Add(_focusSubstituteControl);
				
				_focusSubstituteControl.Size = new System.Drawing.Size(1, 1);
				// A 1x1 button at (-5,-5) lies outside the parent's client area.
				_focusSubstituteControl.Location = new System.Drawing.Point(-5, -5);	// make sure the button is not visible
			}
		}
		private void destroyFocusSubstControl()
		{
			if (_focusSubstituteControl != null)
			{
				// Parent is non-null here, because changeHandleFocus only calls this when it is.
				Parent.Controls.Remove(_focusSubstituteControl);

				if (_focusSubstituteControl != null)
					_focusSubstituteControl.Dispose();

				_focusSubstituteControl = null;
			}
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// disable all keybord and mouse functions
			if (!LabelMode)
			{
				base.WndProc(ref m);
				return;
			}
			// In read-only label mode, messages in these mouse and keyboard ranges and message
			// 0x20 are dropped, while 0x2a1 always passes.
			bool mouse = (m.Msg >= 0x200) && (m.Msg <= 0x209);
			bool keyboard = (m.Msg >= 0x100) && (m.Msg <= 0x108);
			if (ReadOnly == false ||
				(mouse == false && keyboard == false && m.Msg != 0x20 || m.Msg == 0x2a1))
			{
				base.WndProc(ref m);
			}

			// HideCaret fails on Win98 when handle is allocated
			// after Form.Show() is called
			HideCaret(Handle);
		}

		[DllImport("user32.dll")]
		static extern int HideCaret(IntPtr hwnd);

		/// <summary>
		/// Makes the RTF text box look like a normal flat border text box
		/// The title of the text box moves with the text box.
		/// The flat look contains no 3D shadow at the borders.
		/// Call this method AFTER the control has been connected with its
		/// parent, else we get an exception.
		/// </summary>
		public void MakeFlatBorder()
		{
			// Parent must be set. The panel takes the control's size, location and tab index, and
			// the control fills it with TabIndex 0.
			BorderStyle = System.Windows.Forms.BorderStyle.None;
			var p = new System.Windows.Forms.Panel();
			p.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			p.Visible = true;

			var parent = this.Parent;
			parent.Controls.Add(p);
			p.Size = this.Size;
			p.Location = this.Location;
			p.TabIndex = this.TabIndex;
			TabIndex = 0;
			parent.Controls.Remove(this);
			p.Controls.Add(this);
			Dock = DockStyle.Fill;
		}
	}
}
