/*
 * Builds the main window and tears it down again. On load it creates the folders, sizes the panels
 * as percentages of the client area, then creates buttons, input controls, labels and charts in
 * that order, because each later step reads bounds set by an earlier one. After that the chart and
 * analysis state is set up, two timers and the serial port are configured, and the dongle capture
 * thread starts last. On closing it saves the last setting, stops the selected dongle, closes
 * threads, timers, port and handles. The dongle-list methods keep the combo box, the labels and
 * curTSADongle in step when dongles come and go.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Common;
using CustomizeButtons;
using SpectrumAnalyzer;
using TeeChart;

namespace TSA
{
    /// <summary>
    /// The start of the form: creates, places and wires every control the other pieces use, runs
    /// the existing initialisers in order, and releases everything again when the form closes.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// The last column sizes given to Locate_TeeChart_DisplayArea; a null argument keeps them.
        /// </summary>
        private Size[] MarkDisplayAreaSize = new Size[4];

        /// <summary>
        /// The order matters: Locate_Panels must run before the Create_ methods, which read panel
        /// sizes, and curFontSize must be set before the labels and chart series take their fonts
        /// from it.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            MainForm_Initialize();
            SystemFolder.FoldersOperation.Create_Folders();
            // Read once here; Create_Labels scales it by 1.5 and
            // Add_Series_to_SpectralAnalysis_TeeChart truncates it to an int for marks and shapes.
            curFontSize = Font.Size;

            Panel_Initialize();
            Locate_Panels();
            // Must come before Create_Input_Controls, which places the knob below btnEnter[0].
            Create_Buttons();
            Create_Input_Controls();
            Create_Labels();
            // Put_Chart_In_Panel sizes each chart to its panel's client area, so this has to
            // follow Locate_Panels.
            Create_Charts();

            TeeChart_Left_Axis_Initialize();
            Series_Active_Flag_Initialize();
            Set_Demodulation_Series_Active_Flag(0);
            Set_Demodulation_Series_Active();

            // The same resets run again in New_Dongle_Initialize when another dongle is selected.
            SpectrumAnalyzer.Marker.MarkFunction.Marker_Initialize();
            ReferenceLine_Initialize();
            LimitLine_Initialize();
            ChannelPower_Initialize();
            Record_Initialize();
            Set_SaveOption(true);
            DataArray_Initialize();
            dblRBW = DSP.VSA2017.Make_FFT_FIR(DongleParameter.VSA2017.DefaultRBWWindowParameterOfFFT);

            // AutoReset false makes this timer fire once, 2000 ms after each start, and then stay
            // stopped until it is started again.
            tmrMessageDisplay.Interval = 2000;
            tmrMessageDisplay.AutoReset = false;
            tmrMessageDisplay.Elapsed += tmrMessageDisplay_Elapsed;
            // The ack timer keeps running so that it can count the three resends.
            tmrAckOvertime.Interval = 1000;
            tmrAckOvertime.AutoReset = true;
            tmrAckOvertime.Elapsed += tmrAckOvertime_Elapsed;

            // The port name comes from a file; the port is set up before the capture thread
            // starts.
            SerialPort_Initialize(Get_SerialPort_Name_From_File());

            // The window opens on the first function button's second-function panel, with the
            // input controls and the message panel hidden.
            Display_Second_Function_Panel(btnFunction[0]);
            Set_Input_Controls_Invisible();
            pnlMessageDisplay.Visible = false;

            // Started last, so every control, chart series and data array already exists when the
            // thread runs.
            Start_Dongle_Capture_Thread();
        }

        /// <summary>
        /// Settings are saved first, while the dongle and the controls still hold their values;
        /// then the dongle is stopped, its threads closed, and only then the port, sound and
        /// handles are released.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Save_LastSetting_File();
            // The product name from the serial number decides the stop call: TSA2012 uses the
            // TSA2012 API, VSA2017 uses Stop_TSA2015_Dongle; any other name stops nothing.
            if (Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[(int)Modulation.ProductNameIndex.TSA2012])
                Protocol.TSA2012API.Stop_Dongle(curTSADongle);
            else if (Model.Return_Product_Name(curTSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[(int)Modulation.ProductNameIndex.VSA2017])
                Stop_TSA2015_Dongle(curTSADongle);

            Close_Dongle_Capture_Thread();
            Close_TSA2012_Receiving_Data_Thread();
            // The chart refresh thread is a foreground thread and would keep the process alive.
            Close_TSA2015_Receive_Data_Thread(255);
            Close_Record_Thread();
            tmrMessageDisplay.Stop();
            tmrAckOvertime.Stop();
            Control_SerialPort(false);
            Common.Function.Play_Sound_File(null, false, false);
            Close_All_Handle();

            // Each handle is freed only while it is still allocated, so closing also works when a
            // handle was never allocated or is already freed.
            if (hRxDataBufferObject.IsAllocated)
                hRxDataBufferObject.Free();
            if (hIPhaseShiftPointObject.IsAllocated)
                hIPhaseShiftPointObject.Free();
            if (hQPhaseShiftPointObject.IsAllocated)
                hQPhaseShiftPointObject.Free();
        }

        /// <summary>
        /// A positive Delta, the wheel turned away from the user, steps in the up direction, one
        /// step per wheel event, and only while the input box is shown.
        /// </summary>
        private void MainForm_MouseWheel(object sender, MouseEventArgs e)
        {
            // The wheel steps the value in the input box as the knob and the arrow keys do.
            if (txtInput.Visible)
                Write_to_Input_TextBox(txtInput, e.Delta > 0, 1);
        }

        #region Layout

        /// <summary>
        /// Left column: device rows, function buttons, keypad and knob. Right column: system
        /// buttons and the other device rows. Middle: the main display with the summary on top,
        /// the diagrams, the auxiliary buttons and the bottom labels, and the second-function
        /// column at its right.
        /// </summary>
        private void Locate_Panels()
        {
            // All sizes are integer percentages of the client area. Example for 1000 x 700: left
            // 220, right 130, deviceHeight 98.
            int w = ClientSize.Width;
            int h = ClientSize.Height;
            int left = w * 22 / 100;
            int right = w * 13 / 100;
            int deviceHeight = h * 14 / 100;

            pnlDeviceStatus[0].Bounds = new Rectangle(0, 0, left, deviceHeight);
            pnlFunctionButtons.Bounds = new Rectangle(0, deviceHeight, left, h * 40 / 100);
            // Fills down to the bottom edge, so truncated percentages leave no gap; with the
            // example, 378 to 700.
            pnlKeyButtons.Bounds = new Rectangle(0, pnlFunctionButtons.Bottom, left, h - pnlFunctionButtons.Bottom);

            pnlDeviceStatus[1].Bounds = new Rectangle(w - right, 0, right, deviceHeight);
            // 60 % of the height below the device rows: (700 - 98) * 6 / 10 = 361, so the lower
            // panel takes the remaining 241.
            pnlSystemButtons[0].Bounds = new Rectangle(w - right, deviceHeight, right, (h - deviceHeight) * 6 / 10);
            pnlSystemButtons[1].Bounds = new Rectangle(w - right, pnlSystemButtons[0].Bottom, right, h - pnlSystemButtons[0].Bottom);

            // The middle column takes whatever is left between the two side columns, 650 wide in
            // the example.
            pnlMainDisplay.Bounds = new Rectangle(left, 0, w - left - right, h);
            // Only the height is set here; the centre display is placed directly below it.
            pnlSummaryDisplay.Height = h * 6 / 100;
            pnlCenterDisplay.Bounds = new Rectangle(0, pnlSummaryDisplay.Height, pnlMainDisplay.Width, h - pnlSummaryDisplay.Height);

            // The client size excludes the centre panel's border, so the children below are laid
            // out inside it.
            Size inner = pnlCenterDisplay.ClientSize;
            int column = inner.Width * 20 / 100;
            int bottom = inner.Height * 12 / 100;
            int auxiliary = inner.Height * 6 / 100;
            // The corner unit sits at the top of the right-hand 20 % column, directly above the
            // second-function buttons.
            pnlCornerUnit.Bounds = new Rectangle(inner.Width - column, 0, column, auxiliary);
            pnlSecondFunctionButtons.Bounds = new Rectangle(inner.Width - column, auxiliary, column, inner.Height - bottom - auxiliary);
            // Every diagram panel gets the same rectangle, so they overlap and the one in front is
            // the one seen.
            for (int i = 0; i < pnlDiagramDisplay.Length; i++)
                pnlDiagramDisplay[i].Bounds = new Rectangle(0, 0, inner.Width - column, inner.Height - bottom - auxiliary);
            pnlAuxiliaryFuctionButtons.Bounds = new Rectangle(0, pnlDiagramDisplay[0].Bottom, inner.Width - column, auxiliary);
            pnlBottomDisplay.Bounds = new Rectangle(0, inner.Height - bottom, inner.Width, bottom);

            // Only styled here; Locate_Message_Display_Panel sizes and places it for each message.
            pnlMessageDisplay.BackColor = Color.LightYellow;
            pnlMessageDisplay.BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>
        /// Places the controls in a grid of the given columns filling the parent from the given
        /// top to the given bottom.
        /// </summary>
        private void Locate_In_Grid(Control[] _Controls, int _Columns, int _Top, int _Bottom)
        {
            // All controls must share one parent, taken from the first, so an empty array throws;
            // _Columns must be above zero.
            Control parent = _Controls[0].Parent;
            // Rows are rounded up. Example: 10 controls in 4 columns give 3 rows, the last holding
            // 2; in a 220 x 280 area each cell is 55 x 93, and control 5 lands at (55, 93).
            int rows = (_Controls.Length + _Columns - 1) / _Columns;
            int cellWidth = parent.ClientSize.Width / _Columns;
            int cellHeight = (_Bottom - _Top) / rows;
            for (int i = 0; i < _Controls.Length; i++)
                _Controls[i].Bounds = new Rectangle((i % _Columns) * cellWidth, _Top + (i / _Columns) * cellHeight, cellWidth, cellHeight);
        }

        /// <summary>
        /// UseVisualStyleBackColor is turned off so the UnselectedColor back colour is drawn; the
        /// click handlers read Tag to tell the buttons apart.
        /// </summary>
        private Button Create_Button(Control _Parent, string _Text, object _Tag, EventHandler _Click)
        {
            Button button = new Button();
            button.Text = _Text;
            button.Tag = _Tag;
            button.BackColor = UnselectedColor;
            button.UseVisualStyleBackColor = false;
            button.Click += _Click;
            _Parent.Controls.Add(button);
            return button;
        }

        private void Create_Buttons()
        {
            // Tag is the button's index, laid out in four columns over the whole panel.
            for (int i = 0; i < btnFunction.Length; i++)
                btnFunction[i] = Create_Button(pnlFunctionButtons, AllButtons.FunctionButtonsDescription[i], i, btnFunction_Click);
            Locate_In_Grid(btnFunction, 4, 0, pnlFunctionButtons.Height);

            // The panel buttons show their description, since the panel title is read from Text;
            // flash, scan mode and master switch show their state.
            int last = btnSystem.Length - 1;
            // Tag keeps the plain description even when Text shows a state, so the handler can
            // still tell the buttons apart.
            for (int i = 0; i < btnSystem.Length; i++)
            {
                string description = AllButtons.SystemButtonsDescription[i];
                string text = description;
                if (i == last)
                    text = AllButtons.Return_Master_Switch_Button_Text(curTSADongle);
                else if (i == last - 1)
                    text = AllButtons.Return_Scan_Mode_Button_Text(curTSADongle);
                else if (i == last - 2)
                    text = AllButtons.Return_Button_Text(description, AllButtons.SwitchStatusText[Convert.ToInt32(bFlashSwitch)], string.Empty);
                // The last three buttons (flash, scan mode, master switch) go into the lower
                // system panel, the rest into the upper one.
                btnSystem[i] = Create_Button(i < last - 2 ? pnlSystemButtons[0] : pnlSystemButtons[1], text, description, btnSystem_Click);
            }
            // Only Reset_TSADongle clicks Search, and btnSystem_Click has nothing for it.
            btnSystem[(int)AllButtons.SystemButtons.Search].Visible = false;
            // Search is left out of the grid, so the visible upper buttons share the whole column
            // without a blank cell.
            Locate_In_Grid(Array.FindAll(btnSystem, b => b.Parent == pnlSystemButtons[0] && b != btnSystem[(int)AllButtons.SystemButtons.Search]), 1, 0, pnlSystemButtons[0].Height);
            Locate_In_Grid(Array.FindAll(btnSystem, b => b.Parent == pnlSystemButtons[1]), 1, 0, pnlSystemButtons[1].Height);

            // The keypad takes the top 55 % of the key panel in six columns.
            int keypadHeight = pnlKeyButtons.Height * 55 / 100;
            for (int i = 0; i < btnKey.Length; i++)
            {
                btnKey[i] = Create_Button(pnlKeyButtons, AllButtons.KeyButtonsDescription[i], null, btnKey_Click);
                // The null Tag passed to Create_Button is replaced by the key code computed from
                // the key's text, stored as a byte.
                btnKey[i].Tag = (byte)Get_Virtual_Key_Code(btnKey[i].Text);
            }
            Locate_In_Grid(btnKey, 6, 0, keypadHeight);
            for (int i = 0; i < btnEnter.Length; i++)
                btnEnter[i] = Create_Button(pnlKeyButtons, AllButtons.EnterButtonsDescription[i], null, btnEnter_Click);
            // The enter buttons form one row directly below the keypad, 12 % of the panel high;
            // the knob goes below them.
            Locate_In_Grid(btnEnter, btnEnter.Length, keypadHeight, keypadHeight + pnlKeyButtons.Height * 12 / 100);

            for (int i = 0; i < btnAuxiliaryFuction.Length; i++)
                btnAuxiliaryFuction[i] = Create_Button(pnlAuxiliaryFuctionButtons, AllButtons.SpectralAnalysisAuxiliaryFuctionButtonsDescription[i], i, btnAuxiliaryFuction_Click);
            // One row, one cell per auxiliary button.
            Locate_In_Grid(btnAuxiliaryFuction, btnAuxiliaryFuction.Length, 0, pnlAuxiliaryFuctionButtons.Height);

            // The second-function column: an up button, the buttons below it, then a bottom row
            // with the down button between the two horizontal ones.
            int width = pnlSecondFunctionButtons.ClientSize.Width;
            // Scroll rows are 6 % and function buttons 15 % of the column height.
            int scrollHeight = pnlSecondFunctionButtons.Height * 6 / 100;
            int buttonHeight = pnlSecondFunctionButtons.Height * 15 / 100;
            // The up button's Tag is how many function buttons fit between the two scroll rows.
            // Example: height 500 gives scroll 30 and button 75, so (500 - 60) / 75 = 5.
            btnVerticalScroll[0] = Create_Button(pnlSecondFunctionButtons, AllButtons.DirectionButtonsDescription[3], (pnlSecondFunctionButtons.Height - 2 * scrollHeight) / buttonHeight, btnVerticalScroll_Click);
            btnVerticalScroll[0].Bounds = new Rectangle(0, 0, width, scrollHeight);
            // The down button's Tag starts at 0 and fills the middle half of the bottom row.
            btnVerticalScroll[1] = Create_Button(pnlSecondFunctionButtons, AllButtons.DirectionButtonsDescription[2], 0, btnVerticalScroll_Click);
            btnVerticalScroll[1].Bounds = new Rectangle(width / 4, pnlSecondFunctionButtons.Height - scrollHeight, width / 2, scrollHeight);
            for (int i = 0; i < btnHorizontalScroll.Length; i++)
            {
                btnHorizontalScroll[i] = Create_Button(pnlSecondFunctionButtons, AllButtons.DirectionButtonsDescription[i], null, btnHorizontalScroll_Click);
                // i * width * 3 / 4 puts button 0 at the left edge and button 1 at three quarters,
                // each a quarter wide, on either side of the down button.
                btnHorizontalScroll[i].Bounds = new Rectangle(i * width * 3 / 4, pnlSecondFunctionButtons.Height - scrollHeight, width / 4, scrollHeight);
            }
            for (int i = 0; i < btnSecondFunction.Length; i++)
            {
                btnSecondFunction[i] = Create_Button(pnlSecondFunctionButtons, string.Empty, null, btnSecondFunction_Click);
                // Stacked below the up button one button height apart; they stay blank and hidden
                // until a second-function panel fills them.
                btnSecondFunction[i].Bounds = new Rectangle(0, scrollHeight + i * buttonHeight, width, buttonHeight);
                btnSecondFunction[i].TextAlign = ContentAlignment.TopCenter;
                btnSecondFunction[i].Visible = false;
            }
            // Buttons scrolled out of the column pass under the scroll buttons.
            foreach (Button button in btnVerticalScroll)
                button.BringToFront();
            foreach (Button button in btnHorizontalScroll)
                button.BringToFront();
        }

        private void Create_Input_Controls()
        {
            // The text box, its unit label and the combo box live in the second-function column;
            // where they appear is decided when they are shown.
            txtInput.KeyDown += txtInput_KeyDown;
            txtInput.KeyPress += txtInput_KeyPress;
            lblInputUnit.AutoSize = false;
            lblInputUnit.BackColor = Color.White;
            cboInput.DropDownStyle = ComboBoxStyle.DropDownList;
            cboInput.SelectedIndexChanged += cboInput_SelectedIndexChanged;
            cboInput.Click += cboInput_Click;
            cboInput.KeyPress += cboInput_KeyPress;
            pnlSecondFunctionButtons.Controls.Add(txtInput);
            pnlSecondFunctionButtons.Controls.Add(lblInputUnit);
            pnlSecondFunctionButtons.Controls.Add(cboInput);

            // The knob is square: the smaller of half the panel width and the space under the
            // enter row less 4 px, centred and set 2 px below that row, so 2 px stay free at the
            // bottom.
            int size = Math.Min(pnlKeyButtons.Width / 2, pnlKeyButtons.Height - btnEnter[0].Bottom - 4);
            knbControl.MinValue = 0;
            knbControl.MaxValue = 100;
            knbControl.Bounds = new Rectangle((pnlKeyButtons.Width - size) / 2, btnEnter[0].Bottom + 2, size, size);
            knbControl.MouseDown += knbControl_MouseDown;
            knbControl.MouseUp += knbControl_MouseUp;
            knbControl.ValueChanged += knbControl_ValueChanged;
            pnlKeyButtons.Controls.Add(knbControl);
        }

        /// <summary>
        /// AutoSize is off so the given bounds are kept whatever the text.
        /// </summary>
        private Label Create_Label(Control _Parent, string _Text, Rectangle _Bounds)
        {
            Label label = new Label();
            label.AutoSize = false;
            label.Text = _Text;
            label.Bounds = _Bounds;
            label.TextAlign = ContentAlignment.MiddleLeft;
            _Parent.Controls.Add(label);
            return label;
        }

        private void Create_Labels()
        {
            // Two device rows in each device panel: the description labels above the name, status
            // and serial-number controls.
            int descriptions = Constant.DeviceStatusPanelLabelDescriptionText.Length;
            // Rows 0 and 1 go into device panel 0, rows 2 and 3 into panel 1 (row / 2), the odd
            // row starting halfway down.
            for (int row = 0; row < lblDeviceName.Length; row++)
            {
                Panel panel = pnlDeviceStatus[row / 2];
                int cell = panel.ClientSize.Width / 3;
                int top = (row % 2) * panel.Height / 2;
                int height = panel.Height / 4;
                // lblDeviceStatusDescription is one flat array, so row r's descriptions sit at r *
                // descriptions to r * descriptions + descriptions - 1.
                for (int i = 0; i < descriptions; i++)
                    lblDeviceStatusDescription[row * descriptions + i] = Create_Label(panel, Constant.DeviceStatusPanelLabelDescriptionText[i], new Rectangle(i * panel.ClientSize.Width / descriptions, top, panel.ClientSize.Width / descriptions, height));
                lblDeviceName[row] = Create_Label(panel, Model.Return_Device_Model(string.Empty), new Rectangle(0, top + height, cell, height));
                lblDeviceStatus[row] = Create_Label(panel, Model.DeviceStatus[1], new Rectangle(cell, top + height, cell, height));
                cboDeviceSerialNumber[row] = new ComboBox();
                cboDeviceSerialNumber[row].DropDownStyle = ComboBoxStyle.DropDownList;
                cboDeviceSerialNumber[row].Bounds = new Rectangle(2 * cell, top + height, cell, height);
                panel.Controls.Add(cboDeviceSerialNumber[row]);
            }
            // Only the first serial-number combo reacts to a selection;
            // Refresh_TSA_SerialNumber_ComboBox fills only that one.
            cboDeviceSerialNumber[0].SelectedIndexChanged += cboDeviceSerialNumber_SelectedIndexChanged;

            // The logo is a square as high as the summary panel, and the summary label takes the
            // rest of the width.
            picLogo.Bounds = new Rectangle(0, 0, pnlSummaryDisplay.Height, pnlSummaryDisplay.Height);
            picLogo.SizeMode = PictureBoxSizeMode.Zoom;
            picLogo.Image = TSA.Properties.Resources.Zenverix.ToBitmap();
            pnlSummaryDisplay.Controls.Add(picLogo);
            lblSummary = Create_Label(pnlSummaryDisplay, Model.Return_Product_Description(string.Empty), new Rectangle(picLogo.Right, 0, pnlMainDisplay.Width - picLogo.Right, pnlSummaryDisplay.Height));
            lblSummary.Font = new Font(Font.FontFamily, curFontSize * 1.5f, FontStyle.Bold);

            // Two rows of description and content pairs. Example: 16 labels in a panel 780 wide
            // give 8 columns and labels 48 wide, pair i starting at (i % 8) * 96.
            int columns = lblSignalDescription.Length / 2;
            int labelWidth = pnlBottomDisplay.Width / columns / 2;
            int labelHeight = pnlBottomDisplay.Height / 2;
            for (int i = 0; i < lblSignalDescription.Length; i++)
            {
                int x = (i % columns) * 2 * labelWidth;
                int y = (i / columns) * labelHeight;
                lblSignalDescription[i] = Create_Label(pnlBottomDisplay, Constant.SignalDescriptionText[i], new Rectangle(x, y, labelWidth, labelHeight));
                // Descriptions are right-aligned so they read up against their content label to
                // the right.
                lblSignalDescription[i].TextAlign = ContentAlignment.MiddleRight;
                lblSignalContent[i] = Create_Label(pnlBottomDisplay, string.Empty, new Rectangle(x + labelWidth, y, labelWidth, labelHeight));
            }
            // The sweep-time label measures the time between two sweeps from this stamp.
            lblSignalContent[7].Tag = DateTime.Now;

            // The corner label fills the whole corner panel and centres its text.
            lblCornerUnit = Create_Label(pnlCornerUnit, string.Empty, new Rectangle(Point.Empty, pnlCornerUnit.ClientSize));
            lblCornerUnit.TextAlign = ContentAlignment.MiddleCenter;
            // AutoSize lets Locate_Message_Display_Panel size the panel from the label's preferred
            // size.
            lblMessage.AutoSize = true;
            lblMessage.Font = new Font(Font.FontFamily, curFontSize * 1.5f);
            pnlMessageDisplay.Controls.Add(lblMessage);
        }

        /// <summary>
        /// Sizes the message panel to its text and centres it over the main display.
        /// </summary>
        private void Locate_Message_Display_Panel()
        {
            // A 10 px margin on every side. Example: a 180 x 30 label gives a 200 x 50 panel; over
            // a 650 x 700 display at (220, 0) it lands at (445, 325).
            lblMessage.Location = new Point(10, 10);
            pnlMessageDisplay.Size = new Size(lblMessage.PreferredWidth + 20, lblMessage.PreferredHeight + 20);
            // Placed from pnlMainDisplay's Left and Top, so both panels have to share the same
            // parent.
            pnlMessageDisplay.Location = new Point(pnlMainDisplay.Left + (pnlMainDisplay.Width - pnlMessageDisplay.Width) / 2, pnlMainDisplay.Top + (pnlMainDisplay.Height - pnlMessageDisplay.Height) / 2);
        }

        /// <summary>
        /// Any other style, None included, has no border and returns Size.Empty.
        /// </summary>
        private Size Return_Border_Size(BorderStyle _BorderStyle)
        {
            if (_BorderStyle == BorderStyle.Fixed3D)
                return SystemInformation.Border3DSize;
            else if (_BorderStyle == BorderStyle.FixedSingle)
                return SystemInformation.BorderSize;
            return Size.Empty;
        }

        private void Set_All_SecondFunctionButtons_Invisible()
        {
            for (int i = 0; i < btnSecondFunction.Length; i++)
                btnSecondFunction[i].Visible = false;
        }

        #endregion

        #region Charts

        private void Create_Charts()
        {
            // One colour per series 0 to 8, in series order; the chart control takes OLE colour
            // values.
            uint[] traceColor = { Ole(Color.Gray), Ole(Color.White), Ole(Color.Yellow), Ole(Color.Lime), Ole(Color.Red), Ole(Color.Magenta), Ole(Color.Cyan), Ole(Color.Orange), Ole(Color.Gray) };

            // Spectrum: 0 axis labels, 1 density grid, 2 current, 3 average, 4 max, 5 upper and
            // 6 lower limit, 7 reference line, 8 waterfall flag, 9-28 readout shapes.
            SpectralAnalysis_TeeChart_Initialize(tchSpectralAnalysis);
            for (int i = 0; i < 9; i++)
            {
                // Only the density series is a colour grid; the other eight are lines.
                Add_Series_to_SpectralAnalysis_TeeChart(tchSpectralAnalysis, i == (int)SpectralAnalysisNormalSeries.Density ? ESeriesClass.scColorGrid : ESeriesClass.scLine, null);
                tchSpectralAnalysis.Series(i).Color = traceColor[i];
                // At start only the axis-label series and the raw trace are shown.
                tchSpectralAnalysis.Series(i).Active = (i == 0 || i == (int)SpectrumAnalyzer.Chart.SeriesIndexOfSpectrumAnalyzer.Raw);
            }
            for (int i = 9; i < 29; i++)
            {
                Add_Series_to_SpectralAnalysis_TeeChart(tchSpectralAnalysis, ESeriesClass.scShape, EShapeStyle.chasRectangle);
                tchSpectralAnalysis.Series(i).Color = Ole(Color.Black);
            }
            // Marker labels are the marks of the traces, found by the trace's series name.
            for (int i = 2; i < 8; i++)
                tchSpectralAnalysis.Series(i).Marks.Visible = true;
            // These names replace the unique names given on creation, so each marker-capable trace
            // can be found by its name.
            for (int i = 0; i < SpectrumAnalyzer.Marker.MarkFunction.SeriesNameWhereMarkerCanLive.Length; i++)
                tchSpectralAnalysis.Series(Get_tchSpectralAnalysis_Series_Index(i)).Name = SpectrumAnalyzer.Marker.MarkFunction.SeriesNameWhereMarkerCanLive[i];
            tchSpectralAnalysis.OnMouseDown += tchSpectralAnalysis_OnMouseDown;
            tchSpectralAnalysis.OnGetSeriesMark += tchSpectralAnalysis_OnGetSeriesMark;
            tchSpectralAnalysis.OnScroll += tchSpectralAnalysis_OnScroll;
            tchSpectralAnalysis.OnTimer += tchSpectralAnalysis_OnTimer;

            // The waterfall chart has a single colour-grid series and does not scroll.
            SpectralAnalysis_TeeChart_Initialize(tchWaterfallSpectralAnalysis);
            Add_Series_to_SpectralAnalysis_TeeChart(tchWaterfallSpectralAnalysis, ESeriesClass.scColorGrid, null);
            tchWaterfallSpectralAnalysis.Scroll.Enable = EChartScroll.pmNone;
            // Both spectrum charts share pnlDiagramDisplay[0]; the spectrum is put in front, and
            // New_Dongle_Initialize sends the waterfall back again.
            Put_Chart_In_Panel(tchSpectralAnalysis, pnlDiagramDisplay[0]);
            Put_Chart_In_Panel(tchWaterfallSpectralAnalysis, pnlDiagramDisplay[0]);
            tchSpectralAnalysis.BringToFront();

            // IQ raw: three lines, series 2 grey for the bottom labels, 0 yellow and 1 cyan.
            // Analog: two lines, series 1 carries the labels. Phase shift: two lines, no label
            // series.
            Demodulation_TeeChart_Initialize(tchIQRawData, 3, 2);
            tchIQRawData.Series(0).Color = Ole(Color.Yellow);
            tchIQRawData.Series(1).Color = Ole(Color.Cyan);
            Demodulation_TeeChart_Initialize(tchAnalogDemodulationData, 2, 1);
            Demodulation_TeeChart_Initialize(tchIQPhaseShift, 2, -1);
            tchIQPhaseShift.Series(1).Color = Ole(Color.Cyan);
            // EVM: series 0 points, series 1 lime, and a readout shape added as series 2 for its
            // mouse and mark handlers.
            Demodulation_TeeChart_Initialize(tchEVM, 2, -1);
            tchEVM.Series(0).Marks.Visible = true;
            tchEVM.Series(1).Color = Ole(Color.Lime);
            Add_Series_to_SpectralAnalysis_TeeChart(tchEVM, ESeriesClass.scShape, EShapeStyle.chasRectangle);
            tchEVM.OnMouseDown += tchEVM_OnMouseDown;
            tchEVM.OnGetSeriesMark += tchEVM_OnGetSeriesMark;
            tchEVM.OnScroll += tchEVM_OnScroll;
            Demodulation_TeeChart_Initialize(tchEye, Constant.EyeChartSeriesMaxValue, -1);
            // Constellation: a line series 0, then red point series 1 with marks, then a readout
            // shape as series 2.
            Demodulation_TeeChart_Initialize(tchConstellation, 1, -1);
            Add_Series_to_SpectralAnalysis_TeeChart(tchConstellation, ESeriesClass.scPoint, null);
            tchConstellation.Series(1).Color = Ole(Color.Red);
            tchConstellation.Series(1).Marks.Visible = true;
            Add_Series_to_SpectralAnalysis_TeeChart(tchConstellation, ESeriesClass.scShape, EShapeStyle.chasRectangle);
            tchConstellation.OnMouseDown += tchConstellation_OnMouseDown;
            tchConstellation.OnGetSeriesMark += tchConstellation_OnGetSeriesMark;
            tchConstellation.OnScroll += tchConstellation_OnScroll;
            // All diagram panels overlap, so bringing the spectrum's panel to front makes the
            // spectrum the first view shown.
            tchSpectralAnalysis.Parent.BringToFront();
        }

        /// <summary>
        /// ToOle gives a signed int, cast here to the uint the chart series colour takes.
        /// </summary>
        private static uint Ole(Color _Color)
        {
            return (uint)ColorTranslator.ToOle(_Color);
        }

        /// <summary>
        /// The chart is sized once to the panel's client area; nothing here makes it follow later
        /// resizes.
        /// </summary>
        private void Put_Chart_In_Panel(AxTeeChart.AxTChart _TeeChart, Panel _Panel)
        {
            _Panel.Controls.Add(_TeeChart);
            _TeeChart.Bounds = new Rectangle(Point.Empty, _Panel.ClientSize);
        }

        /// <summary>
        /// A demodulation chart: the spectrum presets with value labels on both axes and no
        /// amplitude caption, the given number of line series, and the series that carries the
        /// bottom-axis labels (-1 for none).
        /// </summary>
        private void Demodulation_TeeChart_Initialize(AxTeeChart.AxTChart _TeeChart, int _Series, int _LabelSeries)
        {
            // Starts from the spectrum presets and then overrides the bottom axis, headers and
            // scrolling.
            SpectralAnalysis_TeeChart_Initialize(_TeeChart);
            _TeeChart.Axis.Bottom.Title.Caption = string.Empty;
            _TeeChart.Axis.Bottom.Labels.Style = EAxisLabelStyle.talValue;
            _TeeChart.SubHeader.Text.Clear();
            _TeeChart.Footer.Visible = true;
            _TeeChart.Scroll.Enable = EChartScroll.pmNone;
            for (int i = 0; i < _Series; i++)
            {
                // Only the EVM chart's first series is a point series; the rest are lines.
                Add_Series_to_SpectralAnalysis_TeeChart(_TeeChart, i == 0 && _TeeChart == tchEVM ? ESeriesClass.scPoint : ESeriesClass.scLine, null);
                // The label series is grey and the others yellow; callers recolour single series
                // afterwards.
                _TeeChart.Series(i).Color = Ole(i == _LabelSeries ? Color.Gray : Color.Yellow);
            }
            // Text labels are used only when a label series exists; otherwise the axis keeps value
            // labels.
            if (_LabelSeries >= 0)
                _TeeChart.Axis.Bottom.Labels.Style = EAxisLabelStyle.talText;
            // Every demodulation chart goes into pnlDiagramDisplay[1], on top of one another.
            Put_Chart_In_Panel(_TeeChart, pnlDiagramDisplay[1]);
        }

        /// <summary>
        /// Appends a series with a unique name; shapes get the given style, no frame and the UI
        /// font, and none of the series shows its marks until asked.
        /// </summary>
        private void Add_Series_to_SpectralAnalysis_TeeChart(AxTeeChart.AxTChart _TeeChart, ESeriesClass _SeriesClass, EShapeStyle? _ShapeStyle)
        {
            // AddSeries returns the new series' index, which the rest of the method uses.
            int index = _TeeChart.AddSeries(_SeriesClass);
            _TeeChart.Series(index).Name = Get_Series_Name(_TeeChart, _SeriesClass.ToString());
            _TeeChart.Series(index).Marks.Visible = false;
            // The float font size is truncated, so 8.25 becomes 8.
            _TeeChart.Series(index).Marks.Font.Size = (int)curFontSize;
            if (_ShapeStyle != null)
            {
                _TeeChart.Series(index).asShape.Style = _ShapeStyle.Value;
                _TeeChart.Series(index).asShape.Font.Size = (int)curFontSize;
                // Shapes start dark blue; the spectrum readouts are made black after creation.
                _TeeChart.Series(index).Color = Ole(Color.DarkBlue);
            }
        }

        /// <summary>
        /// The chart's own timer event drives AutoPlay.
        /// </summary>
        private void tchSpectralAnalysis_OnTimer(object sender, EventArgs e)
        {
            AutoPlay();
        }

        /// <summary>
        /// Places the readout shapes 9-28 in four columns of five at the top left of the plot;
        /// each column is as wide and each row as high as its size, in axis units.
        /// </summary>
        private void Locate_TeeChart_DisplayArea(AxTeeChart.AxTChart _TeeChart, Size[] _ColumnSize)
        {
            // A null argument reuses the last stored sizes; a new array is kept by reference.
            if (_ColumnSize != null)
                MarkDisplayAreaSize = _ColumnSize;

            // Each column starts at the bottom-axis minimum plus the widths of the columns before
            // it, and each stack starts at the left-axis maximum.
            double x = _TeeChart.Axis.Bottom.Minimum;
            for (int column = 0; column < MarkDisplayAreaSize.Length; column++)
            {
                double y = _TeeChart.Axis.Left.Maximum;
                for (int row = 0; row < 5; row++)
                {
                    int series = 9 + column * 5 + row;
                    // A column's Height is the height of three text lines, so a shape's height
                    // scales with its line count. Example: Height 30 and 2 lines give 20, the next
                    // shape starting 20 lower; a shape with no text has height 0.
                    double height = _TeeChart.Series(series).asShape.Text.Count * MarkDisplayAreaSize[column].Height / 3d;
                    _TeeChart.Series(series).asShape.X0 = x;
                    _TeeChart.Series(series).asShape.X1 = x + MarkDisplayAreaSize[column].Width;
                    _TeeChart.Series(series).asShape.Y0 = y;
                    _TeeChart.Series(series).asShape.Y1 = y - height;
                    y -= height;
                }
                x += MarkDisplayAreaSize[column].Width;
            }
        }

        /// <summary>
        /// Places a readout shape at the top left of a demodulation chart; an empty size keeps the
        /// shape's size.
        /// </summary>
        private void Locate_Demod_DisplayArea(AxTeeChart.AxTChart _TeeChart, Size _AreaSize, int _Series)
        {
            // Without a size the shape keeps its current width and height; with one the width is
            // doubled. Example: size 10 x 5 spans from the minimum to minimum + 20 across and from
            // the maximum down to maximum - 5.
            double width = _AreaSize.IsEmpty ? _TeeChart.Series(_Series).asShape.X1 - _TeeChart.Series(_Series).asShape.X0 : _AreaSize.Width * 2;
            double height = _AreaSize.IsEmpty ? _TeeChart.Series(_Series).asShape.Y0 - _TeeChart.Series(_Series).asShape.Y1 : _AreaSize.Height;
            _TeeChart.Series(_Series).asShape.X0 = _TeeChart.Axis.Bottom.Minimum;
            _TeeChart.Series(_Series).asShape.X1 = _TeeChart.Axis.Bottom.Minimum + width;
            _TeeChart.Series(_Series).asShape.Y0 = _TeeChart.Axis.Left.Maximum;
            _TeeChart.Series(_Series).asShape.Y1 = _TeeChart.Axis.Left.Maximum - height;
        }

        private void Set_TeeChart_Panel_Font(AxTeeChart.AxTChart _TeeChart, int _FontSize)
        {
            _TeeChart.Header.Font.Size = _FontSize;
            _TeeChart.SubHeader.Font.Size = _FontSize;
            _TeeChart.SubFooter.Font.Size = _FontSize;
            _TeeChart.Axis.Left.Labels.Font.Size = _FontSize;
            _TeeChart.Axis.Bottom.Labels.Font.Size = _FontSize;
        }

        private void Set_Spectral_Analysis_TeeChart_Series_Font(int _FontSize)
        {
            for (int i = 0; i < tchSpectralAnalysis.SeriesCount; i++)
            {
                tchSpectralAnalysis.Series(i).Marks.Font.Size = _FontSize;
                tchSpectralAnalysis.Series(i).asShape.Font.Size = _FontSize;
            }
        }

        #endregion

        #region Dongle list

        private int Return_TSADongle_SelectedIndex(string _SerialNumber)
        {
            // The first dongle with that serial number, or -1 when none matches.
            return TSADongle.FindIndex(_TSADongle => _TSADongle.USBDongleInfo.SerialNumber == _SerialNumber);
        }

        /// <summary>
        /// Lists the attached dongles. The selected dongle stays selected while it is attached;
        /// otherwise its threads stop and the first dongle is selected, which configures it.
        /// </summary>
        private void Refresh_TSA_SerialNumber_ComboBox(List<DongleParameter.TSADongleInfo> _TSADongle)
        {
            // Found before the combo is rebuilt, from the TSADongle list; -1 means the selected
            // dongle is gone.
            int index = Return_TSADongle_SelectedIndex(curTSADongle.USBDongleInfo.SerialNumber);
            if (index < 0)
            {
                Close_TSA2012_Receiving_Data_Thread();
                Close_TSA2015_Receive_Data_Thread(255);
                // A fresh TSADongleInfo, so no serial number stays selected.
                curTSADongle = new DongleParameter.TSADongleInfo();
            }

            // The handler is off while the items are rebuilt and the old index restored, so
            // keeping the same dongle does not configure it again.
            cboDeviceSerialNumber[0].SelectedIndexChanged -= cboDeviceSerialNumber_SelectedIndexChanged;
            cboDeviceSerialNumber[0].Items.Clear();
            foreach (DongleParameter.TSADongleInfo dongle in _TSADongle)
                cboDeviceSerialNumber[0].Items.Add(dongle.USBDongleInfo.SerialNumber);
            if (index >= 0)
                cboDeviceSerialNumber[0].SelectedIndex = index;
            cboDeviceSerialNumber[0].SelectedIndexChanged += cboDeviceSerialNumber_SelectedIndexChanged;

            // With no dongle the labels go back to the same texts as at start-up, and the
            // second-function panel named in its Tag is redrawn.
            if (_TSADongle.Count == 0)
            {
                lblDeviceStatus[0].Text = Model.DeviceStatus[1];
                lblDeviceName[0].Text = Model.Return_Device_Model(string.Empty);
                lblSummary.Text = Model.Return_Product_Description(string.Empty);
                Update_Second_Function_Panel(Convert.ToString(pnlSecondFunctionButtons.Tag));
            }
            else if (index < 0)
            {
                // Set after the handler is attached again, so this change raises
                // SelectedIndexChanged.
                cboDeviceSerialNumber[0].SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Resets what belongs to the previous dongle before the new one's settings are applied.
        /// </summary>
        private void New_Dongle_Initialize()
        {
            // The previous dongle's data is no longer read.
            Close_TSA2012_Receiving_Data_Thread();
            // Markers, reference line, limit line, channel power, occupied bandwidth and record
            // state are reset as at start-up, and the marker index goes back to 0.
            Close_TSA2015_Receive_Data_Thread(255);
            SpectrumAnalyzer.Marker.MarkFunction.Marker_Initialize();
            CurrentMarksIndex = 0;
            ReferenceLine_Initialize();
            LimitLine_Initialize();
            ChannelPower_Initialize();
            SpectrumAnalyzer.OccupiedBandwidth.OccupiedBandwidthFunction.OccupiedBandwidth.Enable = false;
            Record_Initialize();
            // Density and waterfall are switched off, and the waterfall goes behind the spectrum
            // in their shared panel.
            Set_Series_Active_And_Flag((int)SpectralAnalysisNormalSeries.Density, false);
            Set_Series_Active_And_Flag((int)SpectralAnalysisNormalSeries.Waterfall, false);
            tchWaterfallSpectralAnalysis.SendToBack();
            Set_Demodulation_Series_Active_Flag(0);
            Set_Demodulation_Series_Active();
            // The data arrays are reset after the view flags, and single-scan mode ends.
            DataArray_Initialize();
            SingleScanSwitchOn = false;
        }

        #endregion
    }
}
