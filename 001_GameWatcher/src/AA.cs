/*
 * Runs a hidden watchdog form whose single Windows Forms timer drives a state machine: each tick
 * refreshes the clock label, handles the current mState and sets the interval until the next tick,
 * so every wait is a timer interval. After the startup delay it looks for a process named
 * msProjectExeName, then for the heartbeat file, which each check deletes so that only a fresh
 * write by the game counts. A second missing-process result shows the form and reboots after 2 s.
 * A second missing heartbeat shows the form, runs the restore batch, counts down from ten once the
 * batch exits, and reboots.
 */
using System;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace GameWatcher
{
	public class AA : Form
	{
		/// <summary>
		/// Each case in timer_time_Tick sets the interval until the next tick, so a state lasts
		/// exactly as long as the interval set by the state before it.
		/// </summary>
		private enum State 
		{  
			Init = 0,
			CheckGameRunningIn,
			CheckGameRunning,
			CheckGameRunningOut,
			CheckGameCrashedIn,
			CheckGameCrashed,
			CheckGameCrashedOut,
			RestoreGameIn,
			RestoreGame,
			RestoreGameOut,
			GameCrashedIn,
			GameCrashed,
			GameCrashedOut,
			Reboot,
		};

		#region Private Fields

		/// <summary>
		/// msGameRun is the heartbeat file under msGamePath, set in the constructor. msBatch is the
		/// restore script, which is given msProjectExeName as its argument.
		/// </summary>
		private string msRoot, msBatch, msGameRun, msGamePath, msGameWatcherPath, msProjectExeName, msProjectFolderName;

		private Image AA_Image;
		private Rectangle mResolution;
		private Color mcBackColor;
		private bool mbAdmin, mbProcess, mbIsLinux;
		/// <summary>
		/// miTimer is the seconds left in the reboot countdown, and miDelay is the startup delay in
		/// seconds.
		/// </summary>
		private int miTimer, miDelay, miAdminCount;

		private State mState;
		private TimeSpan mTime;

		private System.ComponentModel.IContainer components;
		private Label label_Feeback;
		private Label label_time;
		private System.Windows.Forms.Timer timer_time;

		#endregion Private Fields

		#region Constructor
		  
		public AA(string sRoot, string sBatch, string sProjecExeName, string sProjectFolderName, string sGamePath, string sGameWatcherPath, bool bIsLinux, int iDelay)
		{
			InitializeComponent();
			
			// Initialize Variables
			msRoot = sRoot;
			msBatch = sBatch;
			msGamePath = sGamePath;
			msGameWatcherPath = sGameWatcherPath;
			msProjectExeName = sProjecExeName;
			msProjectFolderName = sProjectFolderName;

			mbIsLinux = bIsLinux;	
			miDelay = iDelay;
			mbAdmin = false;
			mbProcess = false;
			miAdminCount = 0;
			// The countdown starts at 10 and is reset to 10 when a script exits.
			miTimer = 10;

			mResolution = Screen.PrimaryScreen.Bounds;
			
			// A square screen counts as portrait, because only a strictly wider screen picks the
			// landscape image.
			if (mResolution.Width > mResolution.Height)  
			{
				AA_Image = Properties.Resources.AA_Landscape;
			}
			else
			{
				AA_Image = Properties.Resources.AA_Portrait;
			}
			
			if (bIsLinux)
			{
				msGameRun = msGamePath + @"/Game/Game.run";
				DoubleBuffered = false;
				if (mResolution.Width > mResolution.Height)  
				{
					mcBackColor = ColorTranslator.FromHtml("#111111");
				}
				else
				{
					mcBackColor = ColorTranslator.FromHtml("#141414");
				}
			}
			else
			{
				msGameRun = msGamePath + @"\Game\Game.run";
				DoubleBuffered = true;
				mcBackColor = Color.Transparent;
			}
			
			Name = msProjectFolderName;
			Location = new Point(0, 0);
			MinimumSize =  new Size(0, 0);
			// MaximumSize is set before Size because Size is clamped to MaximumSize, and the
			// designer leaves a smaller maximum of 1082 by 1922.
			MaximumSize =  new Size(mResolution.Width, mResolution.Height);
			Size =  MaximumSize;
			
			//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
			// Set Wallpaper
			DisplayWallpaper();

			//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
			// Set Label Feedback
			label_Feeback.Text = "";
			label_Feeback.Parent = this;
			label_Feeback.ForeColor = Color.Gray;
			label_Feeback.BackColor = mcBackColor;
			// The label sits one fifth of the height above the bottom: on a 1920 by 1080 screen
			// Top is 864, and a 142-pixel label gets Left 889.
			label_Feeback.Top = mResolution.Height - (mResolution.Height/5);
			label_Feeback.Left = (mResolution.Width/2) - (label_Feeback.Size.Width/2);

			//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
			// Set Label Time
			label_time.Text = DateTime.Now.ToString();
			label_time.Parent = this;
			label_time.ForeColor = Color.Gray;
			label_time.BackColor = mcBackColor;
			label_time.Top = label_Feeback.Top + label_Feeback.Height + 8;
			label_time.Left = (mResolution.Width/2) - (label_time.Size.Width/2);
			
			// The form starts hidden and disabled, and only ShowMe brings it up.
			WindowState = FormWindowState.Minimized;	
			TopMost = false;
			Visible = false;
			Enabled = false;
	
			mState = State.Init;

			//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
			// Set Timer
			timer_time.Interval = 1;   
			timer_time.Enabled = true;
			timer_time.Start();   
			
			mTime = DateTime.Now.TimeOfDay;
			
			if (bIsLinux)
			{
				// On Linux the cursor is parked in the bottom-right corner, while on Windows it is
				// hidden.
				Cursor.Position = new System.Drawing.Point(mResolution.Width, mResolution.Height);
			}
			else
			{
				Cursor.Hide();
			}
		}

		#endregion Constructor

		#region Private Methods
		
		/// <summary>
		/// Exit
		/// </summary>
		private void Exit()
		{
			// The cursor is shown again because the constructor may have hidden it.
			Cursor.Show();
			Application.Exit();
		}

		/// <summary>
		/// Issue since FormBorderStyle.None and ControlBox=false
		/// Hide Taskbar instead of raise form to front.
		/// </summary>
		private void HideFocus()
		{
			TopMost = false;
		}

		/// <summary>
		/// Hide AA form
		/// </summary>
		private void MinimizeScreen()
		{
			Cursor.Show();
			Visible = false;
			WindowState = FormWindowState.Minimized;
		}

		/// <summary>
		/// Display AA form full screen
		/// </summary>
		private void MaximizeScreen()
		{
			Cursor.Hide();
			Visible = true;
			WindowState = FormWindowState.Maximized;
		}

		/// <summary>
		/// Unlike MaximizeScreen, this also makes the form topmost and enabled, and both failure
		/// paths call it first.
		/// </summary>
		private void ShowMe()
		{
			Cursor.Hide();
			TopMost = true;
			Visible = true;
			Enabled = true;
			WindowState = FormWindowState.Maximized;	
		}
		
		private void DisplayWallpaper()
		{
			BackgroundImage = AA_Image;
			BackgroundImageLayout = ImageLayout.Stretch;
		}
		
		private void DisplayFeedback(string sFeedback)
		{
			label_Feeback.Text = sFeedback;
			// The label is recentred after every text change because AutoSize changes its width
			// with the text.
			label_Feeback.Left = (mResolution.Width/2) - (label_Feeback.Size.Width/2);
		}
		
		private void DisplayTime(string sTime)
		{
			label_time.Text = sTime;
			label_time.Left = (mResolution.Width/2) - (label_time.Size.Width/2);
		}

		/// <summary>
		/// This handles the restore batch's Exited event. It only sets fields, which the next tick
		/// reads to start the ten-second countdown.
		/// </summary>
		private void CrashCompleted(object sender, EventArgs e)
		{
			mState = State.GameCrashedOut;
			miTimer = 10;
		}
		
		private void RestoreCompleted(object sender, EventArgs e)
		{
			mState = State.RestoreGameOut;
			miTimer = 10;
		}
		
		#endregion Private Methods

		#region Private
		private bool IsProcessRunning()
		{
			// GetProcessesByName matches the process name without its extension, and any matching
			// process counts as running.
			if(Process.GetProcessesByName(msProjectExeName).Length > 0)
			{	
				return true;
			}
			return false;
		}

		/// <summary>
		/// The heartbeat file existing means the game wrote it since the last check, and deleting
		/// it makes the next check need a new write. If the delete throws, the method pauses 100 ms
		/// and still returns true.
		/// </summary>
		private bool IsGameRunning()
		{
			if (File.Exists(msGameRun))
			{
				try
				{
					File.Delete(msGameRun);
				}
				catch (IOException)
				{
					Thread.Sleep(100);
				}
				catch (Exception)
				{
					Thread.Sleep(100);
				}
				// If Game.run was there, it means the game is running.
				return true;
			}
			return false;
		}
		#endregion Private

		#region Events

		/// <summary>
		/// With the game healthy, the heartbeat is checked every 72 s: 1 s in CheckGameRunningIn, 1
		/// s in CheckGameRunning, 10 s in CheckGameCrashedIn, then 60 s until CheckGameCrashed.
		/// </summary>
		void timer_time_Tick(object sender, EventArgs e)
		{
			DateTime dateTime = DateTime.Now;
			
			DisplayTime(dateTime.ToString());
			switch (mState)
			{
				//////////////////////////////////////////////////////////////////////////////////
				case State.Init:
					mState = State.CheckGameRunningIn;
					// The interval is in milliseconds, so the default delay of 120 gives 120000. A
					// miDelay below 1 gives an interval below 1, which Timer rejects with
					// ArgumentOutOfRangeException.
					timer_time.Interval = miDelay * (1000);
					break;
					
					
				//////////////////////////////////////////////////////////////////////////////////
				case State.CheckGameRunningIn:
					mState = State.CheckGameRunning;
					timer_time.Interval = 1000;   
					break;
					
				case State.CheckGameRunning:
					// Verify if the emulator was opened
					if (IsProcessRunning()) // The emulator is running, but the game may not have been launched
					{
						mState = State.CheckGameCrashedIn;
					}
					else // The Emulator was not launched.
					{
						mState = State.CheckGameRunningOut;
					}
					// Both branches wait 10 s, so a missing process is checked once more before
					// any action.
					timer_time.Interval = 10000;   
					break;
					
				//////////////////////////////////////////////////////////////////////////////////
				case State.CheckGameRunningOut:
					// Verify if the emulator was opened
					if (IsProcessRunning()) // The emulator is running, but the game may not have been launched
					{
						mState = State.CheckGameCrashedIn;
					}
					else // The Emulator was not launched.
					{
						// The process is missing on two checks 10 s apart.
						mState = State.RestoreGameIn;
					}
					timer_time.Interval = 1000;   
					break;


				//////////////////////////////////////////////////////////////////////////////////
				case State.CheckGameCrashedIn:
					mState = State.CheckGameCrashed;
					// The game gets a full minute to write the heartbeat before it is checked.
					timer_time.Interval = 60 * 1000;   
					break;
					
				case State.CheckGameCrashed:
					if (IsGameRunning())
					{
						mState = State.CheckGameRunningIn;
						timer_time.Interval = 1000;   
					}
					else
					{
						// The first missing heartbeat only schedules a second check.
						mState = State.CheckGameCrashedOut;
						// This second check waits thirty more seconds before rebooting.
						timer_time.Interval = 30 * 1000;   
					}
					break;
					
				//////////////////////////////////////////////////////////////////////////////////
				case State.CheckGameCrashedOut:
					// Verify if the game was opened
					if (IsGameRunning()) // The game is running
					{
						mState = State.CheckGameRunningIn;
					}
					else // The game was not launched.
					{
						mState = State.GameCrashedIn;
					}
					timer_time.Interval = 1000;   
					break;

				//////////////////////////////////////////////////////////////////////////////////
				case State.RestoreGameIn:
					ShowMe();
					// This path reboots 2 s after showing the form and runs no script.
					mState = State.Reboot;
					timer_time.Interval = 2000;   
					break;

				//////////////////////////////////////////////////////////////////////////////////
				case State.RestoreGame:
					DisplayFeedback("Restoring game...");
					break;

				//////////////////////////////////////////////////////////////////////////////////
				case State.RestoreGameOut:
					if (miTimer <= 1)
					{
						DisplayFeedback("Game restoration completed. Rebooting in " + miTimer + " second.");
					}
					else
					{
						DisplayFeedback("Game restoration completed. Rebooting in " + miTimer + " seconds.");
					}
					// The countdown works as in GameCrashedOut.
					miTimer --;
					if (miTimer < 0)
					{
						mState = State.Reboot;
						DisplayFeedback("Game restoration completed. Rebooting now.");
					}
					break;
					
				//////////////////////////////////////////////////////////////////////////////////
				case State.GameCrashedIn:
					ShowMe();
					// With no batch file or no game path, the script is skipped and the machine
					// reboots in 2 s.
					if (!File.Exists(msBatch) || string.IsNullOrEmpty(msGamePath)) 
					{
						mState = State.Reboot;
						timer_time.Interval = 2000;
					}
					else
					{
						mState = State.GameCrashed;					
						// The GameCrashed state has no case, so ticks only refresh the clock until
						// CrashCompleted switches to the countdown.
						timer_time.Interval = 1000;

						// EnableRaisingEvents is needed for Exited to fire at all.
						Process process = new Process()
						{
							StartInfo = { CreateNoWindow = false, RedirectStandardOutput = false, UseShellExecute = false },
							EnableRaisingEvents = true
						};
	
						process.Exited += new EventHandler(CrashCompleted);
	
						process.StartInfo.FileName = msBatch;
						process.StartInfo.Arguments = msProjectExeName;
	
						process.Start();
					}
					break;

				//////////////////////////////////////////////////////////////////////////////////
				case State.GameCrashedOut:
					// Starting from 10, the ticks show 10 seconds down to 2 seconds, then "1
					// second" and "0 second". The decrement to -1 then shows "now", and the next
					// tick reboots.
					if (miTimer <= 1)
					{
						DisplayFeedback("Game crashed. Rebooting in " + miTimer + " second.");
					}
					else
					{
						DisplayFeedback("Game crashed. Rebooting in " + miTimer + " seconds.");
					}
					miTimer --;
					if (miTimer < 0)
					{
						mState = State.Reboot;
						DisplayFeedback("Game crashed. Rebooting now.");
					}
					break;
					
				//////////////////////////////////////////////////////////////////////////////////
				case State.Reboot:
					Process crashProcess = new Process();
					crashProcess.StartInfo.CreateNoWindow = true;
					crashProcess.StartInfo.RedirectStandardOutput = false;
					crashProcess.StartInfo.UseShellExecute = false;

					if(mbIsLinux)
					{
						crashProcess.StartInfo.FileName = "reboot";
						crashProcess.StartInfo.Arguments = "";
					}
					else
					{
						crashProcess.StartInfo.FileName = "shutdown";
						// The arguments restart the machine with no delay and force running
						// applications to close.
						crashProcess.StartInfo.Arguments = "/r /f /t 0"; 
					}

					crashProcess.Start(); //Start the process
					// Exit ends the message loop, so the timer does not start a second reboot.
					Application.Exit();
					break;
			}
		}
		#endregion Events
  
		protected override void Dispose(bool disposing)
		{	       
			if (disposing && (components != null))
			{
				// components owns timer_time, so the timer is disposed here.
				components.Dispose();
			}		
			base.Dispose(disposing);
		}
		 
		/// <summary>
		/// This method must run first in the constructor, because the constructor sets properties
		/// on the labels and timer that it creates. The constructor also overrides the designer
		/// sizes, and Tick is wired here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AA));
			this.label_Feeback = new System.Windows.Forms.Label();
			this.timer_time = new System.Windows.Forms.Timer(this.components);
			this.label_time = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label_Feeback
			// 
			this.label_Feeback.AutoSize = true;
			this.label_Feeback.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label_Feeback.Location = new System.Drawing.Point(800, 609);
			this.label_Feeback.Name = "label_Feeback";
			this.label_Feeback.Size = new System.Drawing.Size(142, 31);
			this.label_Feeback.TabIndex = 3;
			this.label_Feeback.Text = "Feedback";
			this.label_Feeback.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// timer_time
			// 
			this.timer_time.Interval = 1000;
			this.timer_time.Tick += new System.EventHandler(this.timer_time_Tick);
			// 
			// label_time
			// 
			this.label_time.AutoSize = true;
			this.label_time.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.label_time.Font = new System.Drawing.Font("Microsoft Sans Serif", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label_time.Location = new System.Drawing.Point(826, 658);
			this.label_time.Name = "label_time";
			this.label_time.Size = new System.Drawing.Size(78, 31);
			this.label_time.TabIndex = 4;
			this.label_time.Text = "Time";
			this.label_time.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// AA
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(0, 0);
			this.ControlBox = false;
			this.Controls.Add(this.label_time);
			this.Controls.Add(this.label_Feeback);
			this.Enabled = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(1082, 1922);
			this.MinimizeBox = false;
			this.Name = "AA";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Arcade Game Monitor";
			this.TransparencyKey = System.Drawing.SystemColors.WindowFrame;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
