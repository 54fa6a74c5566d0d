/*
 * Drives Form1 by calling its private click handlers through reflection and checks the text each
 * handler puts in its result box. The constructor leaves the driver loaded and initialized, so
 * every test starts from an empty receive queue. Field and Click find members by name only, so
 * renaming a control or handler fails at run time. Put queues frames with CanApiCE.Write directly,
 * without the form.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using DotNetTest;
using Xunit;

// The stand-in driver holds one state for the whole process, so all tests stay in this one
// class, which xunit runs one test at a time. Each begins from Open Device and Initialize.
public class Form1Tests : IDisposable
{
	readonly Form1 form = new Form1();

	public Form1Tests()
	{
		// Unloads any driver a previous test left loaded, so Open Device and Initialize always
		// start from the same state.
		CanApiCE.CloseDevice();
		Click("btnOpenDevice");
		Click("btnInit");
	}

	public void Dispose()
	{
		form.Dispose();
	}

	T Field<T>(string name)
	{
		// GetField returns null for an unknown name, so a mistyped name ends in a
		// NullReferenceException here.
		return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
	}

	void Click(string button)
	{
		// Handlers are found as name plus "_Click" and receive a null sender.
		typeof(Form1).GetMethod(button + "_Click", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(form, new object[] { null, EventArgs.Empty });
	}

	string Text(string box)
	{
		return Field<TextBox>(box).Text;
	}

	void Put(ushort msgType, ulong data)
	{
		CanApiCE.TCANMsg msg = new CanApiCE.TCANMsg();
		// ID 0x12 and length 4 come back in Read as "ID: 012  DLC: 4".
		msg.ID = 0x12;
		msg.MsgType = msgType;
		msg.Len = 4;
		msg.Data = data;
		Assert.Equal(CanApiCE.ERR_OK, (int)CanApiCE.Write(ref msg));
	}

	void SetParam(int index, string value)
	{
		Field<ComboBox>("cbSetParam").SelectedIndex = index;
		Field<TextBox>("tbSetParam").Text = value;
		Click("btnSetParam");
	}

	[Fact]
	public void OpenDevice_LoadsTheDriver()
	{
		CanApiCE.CloseDevice();
		Click("btnInit");
		Assert.Equal("Driver not loaded", Text("tbInit"));

		Click("btnOpenDevice");
		Assert.Equal("OK", Text("tbOpenDevice"));
	}

	[Fact]
	public void Initialize_EmptiesTheReceiveQueue()
	{
		Click("btnWrite");
		Click("btnInit");
		Assert.Equal("OK", Text("tbInit"));
		Click("btnRead");
		Assert.Equal("QRCVEMPTY ", Text("tbRead"));
	}

	[Fact]
	public void Status_ShowsWhetherAFrameWaits()
	{
		Click("btnStatus");
		Assert.Equal("QRCVEMPTY ", Text("tbStatus"));
		Click("btnWrite");
		Click("btnStatus");
		Assert.Equal("OK", Text("tbStatus"));
	}

	[Fact]
	public void WriteThenRead_ShowsTheFrameOnce()
	{
		Click("btnWrite");
		Assert.Equal("OK", Text("tbWrite"));
		Click("btnRead");
		Assert.Equal("ID: 123  DLC: 8  DATA: 11 22 33 44 55 66 77 88", Text("tbRead"));
		Click("btnRead");
		Assert.Equal("QRCVEMPTY ", Text("tbRead"));
	}

	[Fact]
	public void Read_ShowsRtrAndStatusFrames()
	{
		Put(CanApiCE.MSGTYPE_RTR, 0);
		Put(CanApiCE.MSGTYPE_STATUS, 0x10000000);	// bytes 00 00 00 10
		Put(CanApiCE.MSGTYPE_STATUS, 0x00100000);	// bytes 00 00 10 00: no listed bit

		Click("btnRead");
		Assert.Equal("RTR:  ID: 012  DLC: 4", Text("tbRead"));
		Click("btnRead");
		Assert.Equal("Status: BUSOFF ", Text("tbRead"));
		Click("btnRead");
		// A status frame with no named bit set is shown as hex digits instead of flag names.
		Assert.Equal("Status: 00001000", Text("tbRead"));
	}

	[Fact]
	public void Version_NamesTheStandInAndDevice()
	{
		Click("btnVersion");
		Assert.Equal(@"canapi stand-in, device Drivers\ISA\pcanisa", Text("tbVersion"));
	}

	[Fact]
	public void SetParamThenGetParam_ReadsTheValueBack()
	{
		Field<ComboBox>("cbGetParam").SelectedIndex = 0;
		// Both "7FFh" and "2047" read back as "7FFh", so hex with an h suffix and decimal are both
		// accepted, and the value is shown as hex.
		SetParam(0, "7FFh");
		Click("btnGetParam");
		Assert.Equal("7FFh", Text("tbGetParam"));

		// Writing 0 first proves that the later read reflects 2047 rather than a leftover value.
		SetParam(0, "0");
		SetParam(0, "2047");
		Click("btnGetParam");
		Assert.Equal("7FFh", Text("tbGetParam"));

		Field<TextBox>("tbGetParam").Text = "kept";
		// With nothing selected, Get Param leaves the box unchanged.
		Field<ComboBox>("cbGetParam").SelectedIndex = -1;
		Click("btnGetParam");
		Assert.Equal("kept", Text("tbGetParam"));
	}

	[Fact]
	public void SetParam_ShowsErrorsOnlyForBadValues()
	{
		SetParam(2, "2");
		Assert.Equal("ILLPARAMVAL", Text("tbSetParam"));

		// A successful set leaves the typed text in the box, and only a rejected value is replaced
		// by the error name.
		SetParam(4, "CanRcvEvent");
		Assert.Equal("CanRcvEvent", Text("tbSetParam"));
		SetParam(5, "1");
		Assert.Equal("1", Text("tbSetParam"));

		SetParam(0, "");
		Assert.Equal("ILLPARAMVAL", Text("tbSetParam"));
		SetParam(0, "7FFx");
		Assert.Equal("ILLPARAMVAL", Text("tbSetParam"));
	}

	[Fact]
	public void Close_TakesTheControllerOffTheBus()
	{
		Click("btnClose");
		Assert.Equal("OK", Text("tbClose"));
		Click("btnStatus");
		// After Close, both Status and Write report BUSOFF.
		Assert.Equal("BUSOFF ", Text("tbStatus"));
		Click("btnWrite");
		Assert.Equal("BUSOFF ", Text("tbWrite"));
	}

	[Fact]
	public void CloseDevice_UnloadsTheDriver()
	{
		Click("btnCloseDevice");
		Assert.Equal("OK", Text("tbCloseDevice"));
		Click("btnCloseDevice");
		Assert.Equal("Driver not loaded", Text("tbCloseDevice"));
	}

	[Fact]
	public void ClosingTheWindow_ClosesTheDevice()
	{
		form.Show();
		form.Close();
		// Closing the window closes the device, so the driver reports ERR_NOVXD afterwards.
		Assert.Equal(CanApiCE.ERR_NOVXD, (int)CanApiCE.Status());
	}
}
