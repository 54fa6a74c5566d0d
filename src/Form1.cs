/*
 * Windows CE test form that drives a CAN interface through the native canapi.dll functions
 * declared in CanApiCE. Each button calls one native function and writes the result, decoded by
 * ErrorToText, into the read-only box beside it. The form keeps no CAN state of its own, so
 * whether a call succeeds depends only on the driver's state from earlier clicks. Read and
 * GetParam also format the data they get back. SetParam parses the user's text before sending it.
 * Closing the window closes the device.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Runtime.InteropServices;

/// <summary>
/// Declarations for canapi.dll. The constants are the values its functions take as arguments or
/// return as results.
/// </summary>
class CanApiCE {
	public const uint MAX_STANDARD_ID = 0x7ff;
	public const uint MAX_EXTENDED_ID = 0x1fffffff;

	/// <summary>
	/// Bit timing values passed to Init, whose single ushort argument is named BTR0BTR1. Each
	/// constant fits in 16 bits, so it converts implicitly at the call.
	/// </summary>
	public const int BAUD_1M   = 0x0014;
	public const int BAUD_500K = 0x001C;
	public const int BAUD_250K = 0x011C;
	public const int BAUD_125K = 0x031C;
	public const int BAUD_100K = 0x432F;
	public const int BAUD_50K  = 0x472F;
	public const int BAUD_20K  = 0x532F;
	public const int BAUD_10K  = 0x672F;
	public const int BAUD_5K   = 0x7F7F;

	/// <summary>
	/// Each error is a single bit, so one returned uint can carry several at once. ErrorToText
	/// splits them back into names.
	/// </summary>
	public const int ERR_OK        = 0x0000;
	public const int ERR_XMTFULL   = 0x0001;
	public const int ERR_OVERRUN   = 0x0002;
	public const int ERR_BUSLIGHT  = 0x0004;
	public const int ERR_BUSHEAVY  = 0x0008;
	public const int ERR_BUSOFF    = 0x0010;
	public const int ERR_QRCVEMPTY = 0x0020;
	public const int ERR_QOVERRUN  = 0x0040;
	public const int ERR_QXMTFULL  = 0x0080;
	public const int ERR_REGTEST   = 0x0100;
	public const int ERR_NOVXD     = 0x0200;
	public const int ERR_RESOURCE  = 0x2000;
	public const int ERR_ILLPARAMTYPE = 0x4000;
	public const int ERR_ILLPARAMVAL  = 0x8000;

	/// <summary>
	/// Parameter identifiers for SetParam and GetParam. The combo boxes map their item indexes onto
	/// these values.
	/// </summary>
	public const uint PARAM_ACCCODE    = 0x01;
	public const uint PARAM_ACCMASK    = 0x02;
	public const uint PARAM_LISTENONLY = 0x03;
	public const uint PARAM_DUALFILTER = 0x04;
	public const uint PARAM_FREQUENCY  = 0x05;
	public const uint PARAM_ONRCV_EVENT= 0x06;
	public const uint PARAM_USE_TICK   = 0x07;
	public const uint MAX_VALUE_SIZE   = 128;

	/// <summary>
	/// MsgType is treated as bit flags: btnRead_Click tests STATUS and RTR with a bitwise AND
	/// rather than by equality.
	/// </summary>
	public const ushort MSGTYPE_STANDARD = 0x00;		// Standard message
	public const ushort MSGTYPE_RTR      = 0x01;		// RTR message
	public const ushort MSGTYPE_EXTENDED = 0x02;		// Extended message
	public const ushort MSGTYPE_STATUS   = 0x80;		// Status requested by the caller

	/// <summary>
	/// Data packs up to eight payload bytes with byte 0 in the lowest 8 bits. So 0x8877665544332211
	/// is sent and shown as 11 22 33 44 55 66 77 88.
	/// </summary>
	public struct TCANMsg		
	{
		public uint ID;			// 11/29-bit message identifier
		public ushort MsgType;	// Type of the message
		public ushort Len;		// Data Length Code of the Message (0..8)
		public ulong Data;		// Data of the message
	}

	/// <summary>
	/// Same layout as TCANMsg plus Tick. It is filled by the Read overload bound to CAN_ReadEx.
	/// </summary>
	public struct TCANMsgEx		
	{
		public uint ID;			// 11/29-bit message identifier
		public ushort MsgType;	// Type of the message
		public ushort Len;		// Data Length Code of the Message (0..8)
		public ulong Data;		// Data of the message
		public ulong Tick;		// tick value when the message was read
	}

	//==========================================================================================
   [DllImport("canapi.dll", EntryPoint="CAN_OpenDevice")]
	public static extern uint OpenDevice(string DeviceName);

	[DllImport("canapi.dll", EntryPoint="CAN_CloseDevice")]
	public static extern uint CloseDevice();

	[DllImport("canapi.dll", EntryPoint="CAN_Init")]
	public static extern uint Init(ushort BTR0BTR1);
		
	[DllImport("canapi.dll", EntryPoint="CAN_Close")]
	public static extern uint Close();
		
	[DllImport("canapi.dll", EntryPoint="CAN_Status")]
	public static extern uint Status();
		
	[DllImport("canapi.dll", EntryPoint="CAN_Write")]
	public static extern uint Write(ref TCANMsg Msg);
		
	[DllImport("canapi.dll", EntryPoint="CAN_Read")]
	public static extern uint Read(out TCANMsg Msg);

	[DllImport("canapi.dll", EntryPoint="CAN_ReadEx")]
	public static extern uint Read(out TCANMsgEx Msg);

    /// <summary>
    /// The native side writes into the caller's StringBuilder, so its capacity must be large enough
    /// for the text.
    /// </summary>
    [DllImport("canapi.dll", EntryPoint="CAN_VersionInfo")]
    public static extern uint VersionInfo(System.Text.StringBuilder text);

	/// <summary>
	/// Both SetParam overloads bind to the same entry point. This one passes a numeric value by
	/// reference; the next passes a string with its length.
	/// </summary>
	[DllImport("canapi.dll", EntryPoint="CAN_SetParam")]
	public static extern uint SetParam(uint Param, ref uint Value, uint ValueSize);

	[DllImport("canapi.dll", EntryPoint="CAN_SetParam")]
	public static extern uint SetParam(uint Param, string Value, uint ValueSize);

	[DllImport("canapi.dll", EntryPoint="CAN_GetParam")]
	 public static extern uint GetParam(uint Param, out uint Value, uint BuffSize);

	[DllImport("canapi.dll", EntryPoint="CAN_GetParam")]
	public static extern uint GetParam(uint Param, System.Text.StringBuilder Value, uint BuffSize);

    [DllImport("canapi.dll")]
    public static extern uint CAN_SetBUSON();
   }


namespace DotNetTest {
/// <summary>
/// Each button handler makes one native call and reports its outcome. No handler checks whether the
/// device was opened first.
/// </summary>
public class Form1 : System.Windows.Forms.Form {
    private System.Windows.Forms.TextBox textBox1;
	private System.Windows.Forms.Label label1; 
	private System.Windows.Forms.Button btnInit; 
	private System.Windows.Forms.Button btnStatus; 
	private System.Windows.Forms.Button btnRead; 
	private System.Windows.Forms.Button btnVersion; 
	private System.Windows.Forms.Button btnClose; 
	private System.Windows.Forms.TextBox tbInit; 
	private System.Windows.Forms.TextBox tbStatus; 
	private System.Windows.Forms.TextBox tbWrite; 
	private System.Windows.Forms.TextBox tbRead; 
	private System.Windows.Forms.TextBox tbVersion; 
	private System.Windows.Forms.TextBox tbClose; 
	private System.Windows.Forms.Button btnWrite; 
	private System.Windows.Forms.Button btnOpenDevice; 
	private System.Windows.Forms.TextBox tbOpenDevice; 
	private System.Windows.Forms.Button btnCloseDevice; 
	private System.Windows.Forms.Button btnGetParam;
	private System.Windows.Forms.ComboBox cbGetParam;
	private System.Windows.Forms.TextBox tbGetParam;
	private System.Windows.Forms.Button btnSetParam;
	private System.Windows.Forms.ComboBox cbSetParam;
	private System.Windows.Forms.TextBox tbSetParam;
	private System.Windows.Forms.TextBox tbCloseDevice; 
	private System.Windows.Forms.Label label2;

	public Form1() {
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
	}

	//
	// Clean up any resources being used.
	//
	protected override void Dispose( bool disposing ) {
	  // Only forwards to the base class; no native handle is released here.
	  base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the controls and wires each button's Click event to its handler. Buttons are laid out
	/// top to bottom from Open Device to Close Device.
	/// </summary>
	private void InitializeComponent() {
		this.btnInit = new System.Windows.Forms.Button();
		this.btnStatus = new System.Windows.Forms.Button();
		this.btnWrite = new System.Windows.Forms.Button();
		this.btnRead = new System.Windows.Forms.Button();
		this.btnVersion = new System.Windows.Forms.Button();
		this.btnClose = new System.Windows.Forms.Button();
		this.tbInit = new System.Windows.Forms.TextBox();
		this.tbStatus = new System.Windows.Forms.TextBox();
		this.textBox1 = new System.Windows.Forms.TextBox();
		this.tbWrite = new System.Windows.Forms.TextBox();
		this.tbRead = new System.Windows.Forms.TextBox();
		this.tbVersion = new System.Windows.Forms.TextBox();
		this.tbClose = new System.Windows.Forms.TextBox();
		this.label1 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.btnOpenDevice = new System.Windows.Forms.Button();
		this.tbOpenDevice = new System.Windows.Forms.TextBox();
		this.btnCloseDevice = new System.Windows.Forms.Button();
		this.tbCloseDevice = new System.Windows.Forms.TextBox();
		this.btnGetParam = new System.Windows.Forms.Button();
		this.cbGetParam = new System.Windows.Forms.ComboBox();
		this.tbGetParam = new System.Windows.Forms.TextBox();
		this.btnSetParam = new System.Windows.Forms.Button();
		this.cbSetParam = new System.Windows.Forms.ComboBox();
		this.tbSetParam = new System.Windows.Forms.TextBox();
		// 
		// btnInit
		//
		this.btnInit.Location = new System.Drawing.Point(8, 40);
		this.btnInit.Size = new System.Drawing.Size(88, 20);
		this.btnInit.Text = "Initialize";
		this.btnInit.Click += new System.EventHandler(this.btnInit_Click);
		// 
		// btnStatus
		//
		this.btnStatus.Location = new System.Drawing.Point(8, 72);
		this.btnStatus.Size = new System.Drawing.Size(88, 20);
		this.btnStatus.Text = "Status";
		this.btnStatus.Click += new System.EventHandler(this.btnStatus_Click);
		// 
		// btnWrite
		//
		this.btnWrite.Location = new System.Drawing.Point(8, 104);
		this.btnWrite.Size = new System.Drawing.Size(88, 20);
		this.btnWrite.Text = "Write";
		this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
		// 
		// btnRead
		//
		this.btnRead.Location = new System.Drawing.Point(8, 160);
		this.btnRead.Size = new System.Drawing.Size(88, 20);
		this.btnRead.Text = "Read";
		this.btnRead.Click += new System.EventHandler(this.btnRead_Click);
		// 
		// btnVersion
		//
		this.btnVersion.Location = new System.Drawing.Point(8, 192);
		this.btnVersion.Size = new System.Drawing.Size(88, 20);
		this.btnVersion.Text = "Version";
		this.btnVersion.Click += new System.EventHandler(this.btnVersion_Click);
		// 
		// btnClose
		//
		this.btnClose.Location = new System.Drawing.Point(8, 288);
		this.btnClose.Size = new System.Drawing.Size(88, 20);
		this.btnClose.Text = "Close";
		this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
		// 
		// tbInit
		//
		this.tbInit.Location = new System.Drawing.Point(104, 40);
		this.tbInit.ReadOnly = true;
		this.tbInit.Size = new System.Drawing.Size(304, 20);
		this.tbInit.Text = "";
		// 
		// tbStatus
		//
		this.tbStatus.Location = new System.Drawing.Point(104, 72);
		this.tbStatus.ReadOnly = true;
		this.tbStatus.Size = new System.Drawing.Size(304, 20);
		this.tbStatus.Text = "";
		// 
		// textBox1
		//
		this.textBox1.Location = new System.Drawing.Point(104, 104);
		this.textBox1.ReadOnly = true;
		this.textBox1.Size = new System.Drawing.Size(304, 20);
		this.textBox1.Text = " ID: 123h  DLC: 8  DATA: 11 22 33 44 55 66 77 88";
		// 
		// tbWrite
		//
		this.tbWrite.Location = new System.Drawing.Point(104, 128);
		this.tbWrite.ReadOnly = true;
		this.tbWrite.Size = new System.Drawing.Size(304, 20);
		this.tbWrite.Text = "";
		// 
		// tbRead
		//
		this.tbRead.Location = new System.Drawing.Point(104, 160);
		this.tbRead.ReadOnly = true;
		this.tbRead.Size = new System.Drawing.Size(304, 20);
		this.tbRead.Text = "";
		// 
		// tbVersion
		//
		this.tbVersion.Location = new System.Drawing.Point(104, 192);
		this.tbVersion.ReadOnly = true;
		this.tbVersion.Size = new System.Drawing.Size(304, 20);
		this.tbVersion.Text = "";
		// 
		// tbClose
		//
		this.tbClose.Location = new System.Drawing.Point(104, 288);
		this.tbClose.ReadOnly = true;
		this.tbClose.Size = new System.Drawing.Size(304, 20);
		this.tbClose.Text = "";
		// 
		// label1
		//
		this.label1.Location = new System.Drawing.Point(8, 354);
		this.label1.Size = new System.Drawing.Size(240, 16);
		this.label1.Text = "WinCE .NET  CAN API Test    V 1.1.0";
		// 
		// label2
		//
		this.label2.Location = new System.Drawing.Point(8, 376);
		this.label2.Size = new System.Drawing.Size(392, 16);
		this.label2.Text = "Copyright © Example Devices Ltd 2004. All rights reserved.";
		// 
		// btnOpenDevice
		//
		this.btnOpenDevice.Location = new System.Drawing.Point(8, 8);
		this.btnOpenDevice.Size = new System.Drawing.Size(88, 20);
		this.btnOpenDevice.Text = "Open Device";
		this.btnOpenDevice.Click += new System.EventHandler(this.btnOpenDevice_Click);
		// 
		// tbOpenDevice
		//
		this.tbOpenDevice.Location = new System.Drawing.Point(104, 8);
		this.tbOpenDevice.ReadOnly = true;
		this.tbOpenDevice.Size = new System.Drawing.Size(304, 20);
		this.tbOpenDevice.Text = "";
		// 
		// btnCloseDevice
		//
		this.btnCloseDevice.Location = new System.Drawing.Point(8, 320);
		this.btnCloseDevice.Size = new System.Drawing.Size(88, 20);
		this.btnCloseDevice.Text = "Close Device";
		this.btnCloseDevice.Click += new System.EventHandler(this.btnCloseDevice_Click);
		// 
		// tbCloseDevice
		//
		this.tbCloseDevice.Location = new System.Drawing.Point(104, 320);
		this.tbCloseDevice.ReadOnly = true;
		this.tbCloseDevice.Size = new System.Drawing.Size(304, 20);
		this.tbCloseDevice.Text = "";
       // 
       // btnGetParam
       //
		this.btnGetParam.Location = new System.Drawing.Point(8, 224);
		this.btnGetParam.Size = new System.Drawing.Size(88, 20);
		this.btnGetParam.Text = "GetParam";
		this.btnGetParam.Click += new System.EventHandler(this.btnGetParam_Click);
       // 
		// cbGetParam
		//
		this.cbGetParam.Items.Add("AccCode");
		this.cbGetParam.Items.Add("AccMask");
		this.cbGetParam.Items.Add("ListenOnly");
		this.cbGetParam.Items.Add("DualFilter");
		this.cbGetParam.Location = new System.Drawing.Point(104, 224);
		this.cbGetParam.Size = new System.Drawing.Size(112, 21);
		// 
		// tbGetParam
		//
		this.tbGetParam.Location = new System.Drawing.Point(224, 224);
		this.tbGetParam.ReadOnly = true;
		this.tbGetParam.Size = new System.Drawing.Size(184, 20);
		this.tbGetParam.Text = "";
       // 
       // btnSetParam
       //
		this.btnSetParam.Location = new System.Drawing.Point(8, 256);
		this.btnSetParam.Size = new System.Drawing.Size(88, 20);
		this.btnSetParam.Text = "SetParam";
		this.btnSetParam.Click += new System.EventHandler(this.btnSetParam_Click);
       // 
		// cbSetParam
		//
		this.cbSetParam.Items.Add("AccCode");
		this.cbSetParam.Items.Add("AccMask");
		this.cbSetParam.Items.Add("ListenOnly");
		this.cbSetParam.Items.Add("DualFilter");
		this.cbSetParam.Items.Add("RcvEvent");
		this.cbSetParam.Items.Add("UseTick");
		this.cbSetParam.Location = new System.Drawing.Point(104, 256);
		this.cbSetParam.Size = new System.Drawing.Size(112, 21);
		// 
		// tbSetParam
		//
		this.tbSetParam.Location = new System.Drawing.Point(224, 256);
		this.tbSetParam.Size = new System.Drawing.Size(184, 20);
		this.tbSetParam.Text = "";
		// 
		// Form1
		//
		this.ClientSize = new System.Drawing.Size(426, 400);
		this.Controls.Add(this.tbSetParam);
		this.Controls.Add(this.cbSetParam);
		this.Controls.Add(this.btnSetParam);
		this.Controls.Add(this.tbGetParam);
		this.Controls.Add(this.cbGetParam);
		this.Controls.Add(this.btnGetParam);
		this.Controls.Add(this.tbCloseDevice);
		this.Controls.Add(this.btnCloseDevice);
		this.Controls.Add(this.tbOpenDevice);
		this.Controls.Add(this.btnOpenDevice);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.tbClose);
		this.Controls.Add(this.tbVersion);
		this.Controls.Add(this.tbRead);
		this.Controls.Add(this.tbWrite);
		this.Controls.Add(this.textBox1);
		this.Controls.Add(this.tbStatus);
		this.Controls.Add(this.tbInit);
		this.Controls.Add(this.btnClose);
		this.Controls.Add(this.btnVersion);
		this.Controls.Add(this.btnRead);
		this.Controls.Add(this.btnWrite);
		this.Controls.Add(this.btnStatus);
		this.Controls.Add(this.btnInit);
		this.Text = "Win CE .NET  CAN-API Test";
		this.Closing += new CancelEventHandler(this.Form1_Closing);
	}

	static void Main() {
		Application.Run(new Form1());
	}
	
	/// <summary>
	/// A code of exactly 0 or exactly ERR_NOVXD gets a single word. Any other code is built from
	/// its set flag bits, so 0x0011 gives "XMTFULL BUSOFF ". Bits with no name here, such as
	/// 0x0400, add nothing, and a code made only of them gives an empty string. NOVXD is named only
	/// when it is the sole bit set.
	/// </summary>
	string ErrorToText(uint err)
	{
		if(err == CanApiCE.ERR_OK) return "OK";
		if(err == CanApiCE.ERR_NOVXD) return "Driver not loaded";
		
		string retv = "";
		
		if((err & CanApiCE.ERR_XMTFULL) != 0) retv = "XMTFULL ";
		if((err & CanApiCE.ERR_OVERRUN) != 0) retv += "OVERRUN ";
		if((err & CanApiCE.ERR_BUSLIGHT) != 0) retv += "BUSLIGHT ";
		if((err & CanApiCE.ERR_BUSHEAVY) != 0) retv += "BUSHEAVY ";
		if((err & CanApiCE.ERR_BUSOFF) != 0) retv += "BUSOFF ";
		if((err & CanApiCE.ERR_QRCVEMPTY) != 0) retv += "QRCVEMPTY ";
		if((err & CanApiCE.ERR_QOVERRUN) != 0) retv += "QOVERRUN ";
		if((err & CanApiCE.ERR_QXMTFULL) != 0) retv += "QXMTFULL ";
		if((err & CanApiCE.ERR_REGTEST) != 0) retv += "REGTEST ";
		if((err & CanApiCE.ERR_RESOURCE) != 0) retv += "RESOURCE ";
		if((err & CanApiCE.ERR_ILLPARAMTYPE) != 0) retv += "ILLPARAMTYPE ";
		if((err & CanApiCE.ERR_ILLPARAMVAL) != 0) retv += "ILLPARAMVAL";

		return retv;
	}

	void btnOpenDevice_Click(Object sender, System.EventArgs e)
	{
		// Opens the driver by its fixed device path. The result is shown as is, so a failed open
		// reads as decoded error flags.
		uint err = CanApiCE.OpenDevice(@"Drivers\ISA\pcanisa");

		tbOpenDevice.Text = ErrorToText(err);
	}

	
	void btnInit_Click(Object sender, System.EventArgs e)
	{
		// Always initializes at the 1M bit-timing value; no other rate can be chosen from the
		// form.
		uint err = CanApiCE.Init(CanApiCE.BAUD_1M);

		tbInit.Text = ErrorToText(err);
	}

	void btnStatus_Click(Object sender, System.EventArgs e)
	{
		uint err = CanApiCE.Status();

		tbStatus.Text = ErrorToText(err);
	}

	void btnWrite_Click(Object sender, System.EventArgs e)
	{
		CanApiCE.TCANMsg msg = new CanApiCE.TCANMsg();

		// Sends standard frame 0x123 with eight bytes, the same frame that textBox1 describes.
		msg.ID = 0x123;
		msg.Len = 8;
		msg.Data = 0x8877665544332211;
		msg.MsgType = CanApiCE.MSGTYPE_STANDARD;

		uint err = CanApiCE.Write(ref msg);

		tbWrite.Text = ErrorToText(err);
	}

	void btnRead_Click(Object sender, System.EventArgs e)
	{
		CanApiCE.TCANMsg msg = new CanApiCE.TCANMsg();

		uint err = CanApiCE.Read(out msg);
		
		if(err == CanApiCE.ERR_OK)
		{
			string text;

			// The status flag is tested before the RTR flag, so a message carrying both bits is
			// shown as status.
			if((msg.MsgType & CanApiCE.MSGTYPE_STATUS) != 0)
			{
				// Reverses the low four data bytes into one status word. If the lower 32 bits are
				// 0x44332211, the loop builds 0x11, 0x1122, 0x112233 and then 0x11223344.
				uint ul = (uint) msg.Data;
				uint status = 0;

				for(int i=0; i<4; i++)	// getting least 4 bytes reverted
				{
					status <<= 8;
					uint u = (ul >> (8*i)) & 0xff;
					status |= u;
				}

				string stext = ErrorToText(status);
				// If no status bit has a name, the raw word is shown instead as eight hex digits.
				if(stext == "")
					stext = status.ToString("X8");
				text = String.Format("Status: {0}", stext);
			}

			else if((msg.MsgType & CanApiCE.MSGTYPE_RTR) != 0)
			{
				text = String.Format("RTR:  ID: {0}  DLC: {1}", msg.ID.ToString("X3"), msg.Len);
			}

			else
			{
				text = String.Format("ID: {0}  DLC: {1}", msg.ID.ToString("X3"), msg.Len);

				if(msg.Len > 0)
				{
					text += "  DATA:";

					// Prints bytes from the lowest 8 bits upward, for Len entries, the same order
					// in which btnWrite_Click packs them.
					for(byte i=0; i<msg.Len; i++)
					{
						ulong l = (msg.Data >> (8*i)) & 0xff;
						
						text += String.Format(" {0}", l.ToString("X2"));
					}
				}
			}
				
			tbRead.Text = text;
		}
		else
			tbRead.Text = ErrorToText(err);
	}
	
	
	void btnVersion_Click(Object sender, System.EventArgs e)
	{
		// The 256-character buffer is the only size limit given to VersionInfo.
		System.Text.StringBuilder vendor = new System.Text.StringBuilder(256);
		uint err = CanApiCE.VersionInfo(vendor);
		        
		if(err == CanApiCE.ERR_OK)
		{
			tbVersion.Text = vendor.ToString();
		}		
		else
            tbVersion.Text = ErrorToText(err);
	}
	
	void btnClose_Click(Object sender, System.EventArgs e)
	{
		uint err = CanApiCE.Close();

		tbClose.Text = ErrorToText(err);
	}		

	void btnCloseDevice_Click(Object sender, System.EventArgs e)
	{
		uint err = CanApiCE.CloseDevice();

		tbCloseDevice.Text = ErrorToText(err);
	}

	/// <summary>
	/// Closes the device as the window closes, whatever state it is in; the result is ignored.
	/// </summary>
	void Form1_Closing(object sender, CancelEventArgs e)
	{
		CanApiCE.CloseDevice();
	}
	
	void btnGetParam_Click(Object sender, System.EventArgs e)
	{
		uint param = 0;
		
		// With nothing selected, SelectedIndex is -1 and param stays 0. The check below then skips
		// the native call.
		switch(cbGetParam.SelectedIndex)
		{
		    case 0 :	param = CanApiCE.PARAM_ACCCODE;
		           	    break;
		           	    
		    case 1 :	param = CanApiCE.PARAM_ACCMASK;
		           	    break;
		    
			case 2 :	param = CanApiCE.PARAM_LISTENONLY;
		    	       	break;
		    	       	
			case 3 :	param = CanApiCE.PARAM_DUALFILTER;
		    	       	break;
		}

		if(param != 0)
		{
			uint res = 0;
			
			// A successful value is shown in hex with at least two digits and an "h" suffix.
			uint err = CanApiCE.GetParam(param, out res, 0);

			if(err == CanApiCE.ERR_OK)
			{
				tbGetParam.Text = String.Format("{0}h", res.ToString("X2"));
			}
			else
				tbGetParam.Text = ErrorToText(err);
		}
	}

	void btnSetParam_Click(Object sender, System.EventArgs e)
	{
		uint param = 0;
		
		// Indexes 0 to 3 match the GetParam list. Indexes 4 and 5 exist only here.
		switch(cbSetParam.SelectedIndex)
		{
		    case 0 :	param = CanApiCE.PARAM_ACCCODE;
		           	    break;
		           	    
		    case 1 :	param = CanApiCE.PARAM_ACCMASK;
		           	    break;

			case 2 :	param = CanApiCE.PARAM_LISTENONLY;
		    	       	break;

			case 3 :	param = CanApiCE.PARAM_DUALFILTER;
		    	       	break;

			case 4 :	// PARAM_ONRCV_EVENT
						// Sends the text box contents as a string with their length. Because param
						// stays 0, the numeric path below is skipped. On success the text is left
						// as it is.
						uint err = CanApiCE.SetParam(CanApiCE.PARAM_ONRCV_EVENT, tbSetParam.Text, (uint)tbSetParam.Text.Length);
						if(err != CanApiCE.ERR_OK)
							tbSetParam.Text = ErrorToText(err);
		    	       	break;

			case 5 :	// PARAM_USE_TICK
		    	       	param = CanApiCE.PARAM_USE_TICK;
		    	       	break;
		}

		// Only numeric parameters reach this block. On success the box keeps the user's input.
		if(param != 0)
		{
			string s = tbSetParam.Text;

			uint   val;
			// A trailing 'h' marks hex, so "7FFh" gives 0x7FF and "2047" gives the same value.
			// Empty or non-numeric text is shown as ILLPARAMVAL, and nothing is sent.
			try
			{
				// An empty box makes this index throw, and the catch below reports that as
				// ILLPARAMVAL.
				if(s[s.Length-1] == 'h')
				{
					s = s.Substring(0, s.Length-1);
					val = Convert.ToUInt32(s, 16);
				}
				else
					val = Convert.ToUInt32(s);
			}
			catch(Exception)
			{
				tbSetParam.Text = ErrorToText(CanApiCE.ERR_ILLPARAMVAL);
				return;
			}

			// The parsed value goes by reference with a size of 0, the same size GetParam passes.
			uint err = CanApiCE.SetParam(param, ref val, 0);

			if(err != CanApiCE.ERR_OK)
				tbSetParam.Text = ErrorToText(err);
		}
	}
}

}
