/*
 * Holds the main window's state and builds its layout: thread and pinned-buffer handles for device
 * capture, the panels, charts, buttons and labels of the analyzer screen, and per-chart axis
 * settings. MainForm_Initialize sizes and places the window inside the primary screen's working
 * area. Panel_Initialize creates the panel tree: top-level panels on the form, the summary and
 * center displays inside the main display, and the bottom, auxiliary, second-function, corner and
 * diagram panels inside the center display. SpectralAnalysis_TeeChart_Initialize puts a chart on
 * the form and gives it a fixed-axis, non-3D spectrum look. The constructor only runs
 * InitializeComponent, so none of this setup happens until those methods are called.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;

using System.Runtime.InteropServices;

using System.IO;
using System.Threading;


using Common;
using DeviceManagement;

using TeeChart;


using System.IO.Ports; // for serial port



namespace TSA
{
    public partial class MainForm : Form
    {
        #region "MainForm Variable"
        /// <summary>
        /// Only the thread fields are declared here, so each is null until a Thread is assigned to
        /// it.
        /// </summary>
        private Thread DongleCaptureThread;
        private Thread TSA2012ReceivingDataThread;
        private Thread RecordThread;
        private Thread TSA2017RefreshChartThread;
        private Thread TSA2017CaptureIQThread;

        /// <summary>
        /// These start as default GCHandle values (IsAllocated is false). The matching IntPtr
        /// fields further down start as IntPtr.Zero, and an address taken from a pinned GCHandle is
        /// only valid while that handle stays allocated.
        /// </summary>
        private GCHandle hRxDataBufferObject;
        private GCHandle hIPhaseShiftPointObject;
        private GCHandle hQPhaseShiftPointObject;

        private bool bFlashSwitch = false;
        /// <summary>
        /// Starts empty; curTSADongle is a separate instance and not an element of this list.
        /// </summary>
        private List<DongleParameter.TSADongleInfo> TSADongle = new List<DongleParameter.TSADongleInfo>();
        private DongleParameter.TSADongleInfo curTSADongle = new DongleParameter.TSADongleInfo();

        // TSA variable
        private Panel pnlFunctionButtons = new Panel();
        private Panel pnlKeyButtons = new Panel();
        /// <summary>
        /// The array slots of pnlDeviceStatus, pnlSystemButtons and pnlDiagramDisplay are null
        /// until Panel_Initialize creates a Panel for each one.
        /// </summary>
        private Panel[] pnlDeviceStatus = new Panel[2];
        private Panel pnlMainDisplay = new Panel();
        private Panel[] pnlSystemButtons = new Panel[2];

        private Panel pnlMessageDisplay = new Panel();
        private Panel pnlSummaryDisplay = new Panel();
        private Panel pnlCenterDisplay = new Panel();

        private Panel pnlAuxiliaryFuctionButtons = new Panel();
        private Panel pnlSecondFunctionButtons = new Panel();
        private Panel pnlCornerUnit = new Panel();
        private Panel[] pnlDiagramDisplay = new Panel[2];
        private Panel pnlBottomDisplay = new Panel();

        /// <summary>
        /// The charts are built when the form is constructed but are not attached to any control
        /// here; SpectralAnalysis_TeeChart_Initialize adds whichever chart it is given to the
        /// form's Controls.
        /// </summary>
        private AxTeeChart.AxTChart tchSpectralAnalysis = new AxTeeChart.AxTChart();
        private AxTeeChart.AxTChart tchWaterfallSpectralAnalysis = new AxTeeChart.AxTChart();

        private AxTeeChart.AxTChart tchIQRawData = new AxTeeChart.AxTChart();
        private AxTeeChart.AxTChart tchIQPhaseShift = new AxTeeChart.AxTChart();
        private AxTeeChart.AxTChart tchEVM = new AxTeeChart.AxTChart();  // TSA2017 add for EVM
        private AxTeeChart.AxTChart tchEye = new AxTeeChart.AxTChart();  // TSA2017 add for Eye
        private AxTeeChart.AxTChart tchConstellation = new AxTeeChart.AxTChart();
        private AxTeeChart.AxTChart tchAnalogDemodulationData = new AxTeeChart.AxTChart();
        /// <summary>
        /// Each button array is sized from the length of its description table, so there is one
        /// slot per description entry; the slots stay null until buttons are created for them.
        /// </summary>
        private Button[] btnFunction = new Button[CustomizeButtons.AllButtons.FunctionButtonsDescription.Length];
        private Button[] btnSystem = new Button[CustomizeButtons.AllButtons.SystemButtonsDescription.Length];
        private Button[] btnKey = new Button[CustomizeButtons.AllButtons.KeyButtonsDescription.Length];
        private Button[] btnEnter = new Button[CustomizeButtons.AllButtons.EnterButtonsDescription.Length];
        DevComponents.Instrumentation.KnobControl knbControl = new DevComponents.Instrumentation.KnobControl();
        /// <summary>
        /// Sized as four times the number of description texts. For example, three texts would give
        /// 12 labels. The four matches the four-element device name, status and serial-number
        /// arrays below, while pnlDeviceStatus has only two panels.
        /// </summary>
        private Label[] lblDeviceStatusDescription = new Label[4 * Constant.DeviceStatusPanelLabelDescriptionText.Length];
        private Label[] lblDeviceName = new Label[4];
        private Label[] lblDeviceStatus = new Label[4];
        private ComboBox[] cboDeviceSerialNumber = new ComboBox[4];
        private PictureBox picLogo = new PictureBox();
        private Label lblSummary = new Label();
        private Button[] btnAuxiliaryFuction = new Button[CustomizeButtons.AllButtons.SpectralAnalysisAuxiliaryFuctionButtonsDescription.Length];
        private Button[] btnHorizontalScroll = new Button[2];
        /// <summary>
        /// Unlike the arrays above, these counts are fixed numbers and are not derived from a
        /// description table.
        /// </summary>
        private Button[] btnSecondFunction = new Button[12];
        private Button[] btnVerticalScroll = new Button[2];
        private ComboBox cboInput = new ComboBox();
        private TextBox txtInput = new TextBox();
        private Label lblInputUnit = new Label();
        private Label lblCornerUnit = new Label();
        /// <summary>
        /// Eight description labels paired with eight content labels of the same length.
        /// </summary>
        private Label[] lblSignalDescription = new Label[8];
        private Label[] lblSignalContent = new Label[8];
        private Label lblMessage = new Label();

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread unless a SynchronizingObject
        /// is set, so handlers that touch these controls have to marshal back to the UI thread.
        /// </summary>
        private System.Timers.Timer tmrMessageDisplay = new System.Timers.Timer();
        private System.Timers.Timer tmrAckOvertime = new System.Timers.Timer();

        // TSA variable
        private float curFontSize = 0.0f;
        /// <summary>
        /// Button background pair; one colour marks the unselected state and the other the selected
        /// state.
        /// </summary>
        private Color UnselectedColor = Color.LightBlue;
        private Color SelectedColor = Color.DodgerBlue;

        private bool bInputComboBoxClicked = false;

        private bool flgMouseDown = false;
        private decimal KnobControlOldValue = 0;

        private double UnitOffset = 0;
        private bool bFastScan = false;
        private bool bSingleScan = false;

        private bool bPointsChanged = false;

        #endregion

        /// <summary>
        /// Capture-thread flag and the USB dongle list; the list starts empty.
        /// </summary>
        private bool bDongleCaptureThreadRunning = false;
        private List<USBDongleInfo> USBDongle = new List<USBDongleInfo>();

        private bool bTSA2012ReceivingData = false;
        /// <summary>
        /// Zero until a length is assigned, and FrequencyArray starts with no entries.
        /// </summary>
        private int DataArrayMaxLength = 0;
        private bool refreshWaterfall = false;
        private List<ulong> FrequencyArray = new List<ulong>();
        /// <summary>
        /// Nine flags, all false at start.
        /// </summary>
        private bool[] SpectralAnalysisNormalSeriesActiveFlag = new bool[9];

        /// <summary>
        /// Each axis array is sized by Enum.GetValues(...).Length, giving one double per member of
        /// its chart-type enum, all 0.0 at start. For example, a five-member enum gives
        /// five-element arrays. Using an enum value cast to int as the index only lines up when the
        /// enum's values run from 0 without gaps.
        /// </summary>
        private double[] LeftAxisMaxValueOfDigitalDemodulation = new double[Enum.GetValues(typeof(Constant.DigitalDemodulationChartType)).Length];
        private double[] LeftAxisIncrementOfDigitalDemodulation = new double[Enum.GetValues(typeof(Constant.DigitalDemodulationChartType)).Length];
        private double[] LeftAxisGridPenCountOfDigitalDemodulation = new double[Enum.GetValues(typeof(Constant.DigitalDemodulationChartType)).Length];
        private double[] BottomAxisMinValueOfDigitalDemodulation = new double[Enum.GetValues(typeof(Constant.DigitalDemodulationChartType)).Length];
        private double[] BottomAxisIncrementOfDigitalDemodulation = new double[Enum.GetValues(typeof(Constant.DigitalDemodulationChartType)).Length];
        private double[] BottomAxisGridPenCountOfDigitalDemodulation = new double[Enum.GetValues(typeof(Constant.DigitalDemodulationChartType)).Length];
        private double[] LeftAxisMaxValueOfSpectralAnalysis = new double[Enum.GetValues(typeof(Constant.SpectralAnalysisChartType)).Length];
        private double[] LeftAxisIncrementOfSpectralAnalysis = new double[Enum.GetValues(typeof(Constant.SpectralAnalysisChartType)).Length];
        private double[] LeftAxisGridPenCountOfSpectralAnalysis = new double[Enum.GetValues(typeof(Constant.SpectralAnalysisChartType)).Length];
        private double[] LeftAxisMaxValueOfAnalogDemodulation = new double[Enum.GetValues(typeof(Constant.AnalogDemodulationChartType)).Length];
        private double[] LeftAxisIncrementOfAnalogDemodulation = new double[Enum.GetValues(typeof(Constant.AnalogDemodulationChartType)).Length];
        private double[] LeftAxisGridPenCountOfAnalogDemodulation = new double[Enum.GetValues(typeof(Constant.AnalogDemodulationChartType)).Length];
        private double[] BottomAxisMinValueOfAnalogDemodulation = new double[Enum.GetValues(typeof(Constant.AnalogDemodulationChartType)).Length];
        private double[] BottomAxisIncrementOfAnalogDemodulation = new double[Enum.GetValues(typeof(Constant.AnalogDemodulationChartType)).Length];
        private double[] BottomAxisGridPenCountOfAnalogDemodulation = new double[Enum.GetValues(typeof(Constant.AnalogDemodulationChartType)).Length];

        private int CurrentMarksIndex = 0;
        /// <summary>
        /// Rows come from the first dimension of SeriesNameWhereMarkerCanLive and columns from the
        /// number of markers. For example, 4 series rows and 6 markers give a 4 by 6 grid of zeros.
        /// </summary>
        private int[,] Peak = new int[SpectrumAnalyzer.Marker.MarkFunction.SeriesNameWhereMarkerCanLive.GetLength(0), SpectrumAnalyzer.Marker.MarkFunction.MarkerOfSpectrumAnalyzer.Length];
        /// <summary>
        /// One list of (int, double) pairs for each trace kind: current, average, max and
        /// reference. All four start empty.
        /// </summary>
        private List<Tuple<int, double>> PeakOfCurrent = new List<Tuple<int, double>>();
        private List<Tuple<int, double>> PeakOfAverage = new List<Tuple<int, double>>();
        private List<Tuple<int, double>> PeakOfMax = new List<Tuple<int, double>>();
        private List<Tuple<int, double>> PeakOfRef = new List<Tuple<int, double>>();
        private double PeakCoefficient = 0.3;

        private bool bAlarmSoundRunning = false;
        /// <summary>
        /// Empty until a fail description is stored.
        /// </summary>
        private string LimitLineFailInfoString = string.Empty;

        /// <summary>
        /// Record and playback state. The path is empty, the counters and indexes are 0, and
        /// PlayFileList is empty until files are gathered.
        /// </summary>
        private bool bRecordSwitch = false;
        private string RecordPath = string.Empty;
        private int RecordSequence = 0;
        private bool bRecordReady = false;
        private int PlaySpeedIndex = 0;
        private bool bBackward = false;
        private List<FileInfo> PlayFileList = new List<FileInfo>();
        private int PlayFileIndex = 0;
        private bool bRecordWhileRunning = false;

        private bool bLastSetting = false;
        private SaveConfigInfo SaveOption = new SaveConfigInfo();
        private bool bAllOption = false;
        /// <summary>
        /// A bare file name. File APIs resolve such a relative name against the process's current
        /// working directory, not the executable's folder.
        /// </summary>
        private readonly string AdapterSettingsFileName = "settings.dat";

        private bool bRemote = false;
        /// <summary>
        /// A new SerialPort has the library defaults (COM1, 9600 baud, 8 data bits, no parity, one
        /// stop bit) and stays closed until Open is called.
        /// </summary>
        private SerialPort serialPort = new SerialPort();
        private string CommandString = string.Empty;
        private int resendCount = 0;
        /// <summary>
        /// Growable byte lists for outgoing and incoming serial bytes, both empty at start.
        /// </summary>
        private List<byte> UartTxBuffer = new List<byte>();
        private List<byte> UartRxBuffer = new List<byte>();
        /// <summary>
        /// Initialized to the moment the form object is constructed.
        /// </summary>
        private DateTime PreviousRxTime = DateTime.Now;

        private int VerticalScrollButtonIndex = 0;
        private bool SingleScanSwitchOn = false;

        private IntPtr pRxDataBufferObject = IntPtr.Zero;
        private IntPtr pIPhaseShiftPointObject = IntPtr.Zero;
        private IntPtr pQPhaseShiftPointObject = IntPtr.Zero;
        private bool bCaptureIQThread = false;
        private bool bRefreshChart = false;
        /// <summary>
        /// The I/Q sample and phase arrays hold PointsMaxValue entries, while the demodulation and
        /// EVM arrays below use FFTCaculationPoints.
        /// </summary>
        private short[] iPoint = new short[DongleParameter.VSA2017.PointsMaxValue];
        private short[] qPoint = new short[DongleParameter.VSA2017.PointsMaxValue];
        private double[] iPhaseShiftPoint = new double[DongleParameter.VSA2017.PointsMaxValue];
        private double[] qPhaseShiftPoint = new double[DongleParameter.VSA2017.PointsMaxValue];
        private double[] AnalogDemodulationData = new double[DongleParameter.VSA2017.FFTCaculationPoints];
        private double[] EVM = new double[DongleParameter.VSA2017.FFTCaculationPoints];
        private bool[] EVMPointVisible = new bool[DongleParameter.VSA2017.FFTCaculationPoints];
        private double[] EVM_AVE = new double[DongleParameter.VSA2017.FFTCaculationPoints];
        private double phase = 0;
        /// <summary>
        /// SingleDataBuffer holds one receive block of SingleRxBufferMaxSize bytes.
        /// </summary>
        private byte[] SingleDataBuffer = new byte[Protocol.VSA2017VirtualCOM.SingleRxBufferMaxSize];
        private bool bRefreshChartThread = false;
        private DateTime lastColorGridRefreshTime = DateTime.Now;
        private double[] dblRBW = new double[DongleParameter.VSA2017.FFTCaculationPoints];
        private double[] dblRawData = new double[DongleParameter.VSA2017.PointsMaxValue];
        private double[] dblAverageData = new double[DongleParameter.VSA2017.PointsMaxValue];
        private double[] dblMaxData = new double[DongleParameter.VSA2017.PointsMaxValue];
        /// <summary>
        /// Sixteen stored values per point. intAverageArrayDPTR beside it has one int per point,
        /// all starting at 0.
        /// </summary>
        private double[,] dblAverageArray = new double[DongleParameter.VSA2017.PointsMaxValue, 16];
        private int[] intAverageArrayDPTR = new int[DongleParameter.VSA2017.PointsMaxValue];
        /// <summary>
        /// Room for RxBufferTotal blocks of SingleRxBufferMaxSize bytes placed back to back. For
        /// example, 512-byte blocks with a total of 8 give 4096 bytes.
        /// </summary>
        private byte[] rxBuffer = new byte[Protocol.VSA2017VirtualCOM.SingleRxBufferMaxSize * Protocol.VSA2017VirtualCOM.RxBufferTotal];
        private byte[] txBuffer = new byte[Protocol.VSA2017VirtualCOM.txBufferMaxSize];
        private byte ID = 0;
        private ushort SubID = 0;
        /// <summary>
        /// One flag per digital demodulation chart type, all false at start.
        /// </summary>
        private bool[] DemodulationSeriesActiveFlag = new bool[Enum.GetValues(typeof(Constant.DigitalDemodulationChartType)).Length];

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Only the designer-generated setup runs here; the initializer methods below have no
        /// effect until they are called.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets up window chrome, hooks the mouse wheel and fits the window to the primary screen's
        /// working area. The += adds the handler again on every call, so calling this method twice
        /// makes each wheel event run MainForm_MouseWheel twice.
        /// </summary>
        private void MainForm_Initialize()
        {
            FormBorderStyle = FormBorderStyle.Sizable;
            Icon = TSA.Properties.Resources.Zenverix;
            KeyPreview = true;
            MaximizeBox = true;
            MinimizeBox = true;
            // The window cannot be enlarged past the working area, even when the user maximizes
            // it.
            MaximumSize = new Size(Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height);
            MouseWheel += new MouseEventHandler(this.MainForm_MouseWheel);
            StartPosition = FormStartPosition.Manual; // location re-position manually
            Text = Common.Constant.MainFormTitle;
            WindowState = FormWindowState.Normal;

            // This placement at the top-left of the working area is only honoured because
            // StartPosition was set to Manual above.
            Location = new Point(Screen.PrimaryScreen.WorkingArea.X, Screen.PrimaryScreen.WorkingArea.Y);

            // Height becomes the smaller of the working-area height and width × 9 / 16, using
            // integer division. A 1920x1040 area gives 1080, which is not below 1040, so the
            // height stays 1040. A 1280x1024 area gives 720, so the window becomes 1280x720.
            int HeightInReal = Screen.PrimaryScreen.WorkingArea.Height;
            if ((Screen.PrimaryScreen.WorkingArea.Width * 9 / 16) < HeightInReal)
            {
                HeightInReal = (Screen.PrimaryScreen.WorkingArea.Width * 9 / 16);
            }
            Size = new Size(Screen.PrimaryScreen.WorkingArea.Width, HeightInReal);
        }

        /// <summary>
        /// Every panel has AutoSize false and, except the summary display, DockStyle.None, so each
        /// needs explicit bounds set elsewhere or it keeps its default size at the parent's origin.
        /// Calling the method again creates fresh panels for the array slots and adds them, while
        /// the old ones stay in their parents' Controls.
        /// </summary>
        private void Panel_Initialize()
        {
            pnlFunctionButtons.AutoSize = false;
            pnlFunctionButtons.BorderStyle = BorderStyle.None;
            pnlFunctionButtons.Dock = DockStyle.None;
            pnlFunctionButtons.Enabled = true;
            pnlFunctionButtons.Visible = true;
            this.Controls.Add(pnlFunctionButtons);

            pnlKeyButtons.AutoSize = false;
            pnlKeyButtons.BorderStyle = BorderStyle.None;
            pnlKeyButtons.Dock = DockStyle.None;
            pnlKeyButtons.Enabled = true;
            pnlKeyButtons.Visible = true;
            this.Controls.Add(pnlKeyButtons);

            // GetLowerBound(0) is 0 for these ordinary arrays, so the loop visits every slot and
            // creates a new Panel for it.
            for (int i = pnlDeviceStatus.GetLowerBound(0); i < pnlDeviceStatus.GetLength(0); i++)
            {
                pnlDeviceStatus[i] = new Panel();
                pnlDeviceStatus[i].AutoSize = false;
                pnlDeviceStatus[i].BorderStyle = BorderStyle.None;
                pnlDeviceStatus[i].Dock = DockStyle.None;
                pnlDeviceStatus[i].Enabled = true;
                pnlDeviceStatus[i].Visible = true;
                this.Controls.Add(pnlDeviceStatus[i]);
            }

            pnlMainDisplay.AutoSize = false;
            pnlMainDisplay.BorderStyle = BorderStyle.None;
            pnlMainDisplay.Dock = DockStyle.None;
            pnlMainDisplay.Enabled = true;
            pnlMainDisplay.Visible = true;
            this.Controls.Add(pnlMainDisplay);

            for (int i = pnlSystemButtons.GetLowerBound(0); i < pnlSystemButtons.GetLength(0); i++)
            {
                pnlSystemButtons[i] = new Panel();
                pnlSystemButtons[i].AutoSize = false;
                pnlSystemButtons[i].BorderStyle = BorderStyle.None;
                pnlSystemButtons[i].Dock = DockStyle.None;
                pnlSystemButtons[i].Enabled = true;
                pnlSystemButtons[i].Visible = true;
                this.Controls.Add(pnlSystemButtons[i]);
            }

            pnlMessageDisplay.AutoSize = false;
            pnlMessageDisplay.BorderStyle = BorderStyle.None;
            pnlMessageDisplay.Dock = DockStyle.None;
            pnlMessageDisplay.Enabled = true;
            pnlMessageDisplay.Visible = true;
            this.Controls.Add(pnlMessageDisplay);

            pnlSummaryDisplay.AutoSize = false;
            pnlSummaryDisplay.BorderStyle = BorderStyle.None;
            pnlSummaryDisplay.Dock = DockStyle.Top;
            pnlSummaryDisplay.Enabled = true;
            pnlSummaryDisplay.Visible = true;
            // Docked to the top of pnlMainDisplay, so it spans that panel's width and is laid out
            // by docking. The center display beside it is undocked and has to be placed by hand.
            pnlMainDisplay.Controls.Add(pnlSummaryDisplay);

            pnlCenterDisplay.AutoSize = false;
            pnlCenterDisplay.BorderStyle = BorderStyle.Fixed3D;
            pnlCenterDisplay.Dock = DockStyle.None;
            pnlCenterDisplay.Enabled = true;
            pnlCenterDisplay.Visible = true;
            pnlMainDisplay.Controls.Add(pnlCenterDisplay);

            pnlBottomDisplay.AutoSize = false;
            pnlBottomDisplay.BorderStyle = BorderStyle.None;
            pnlBottomDisplay.Dock = DockStyle.None;
            pnlBottomDisplay.Enabled = true;
            pnlBottomDisplay.Visible = true;
            // Nested in pnlCenterDisplay, so its Location is relative to the center display and
            // not to the form.
            pnlCenterDisplay.Controls.Add(pnlBottomDisplay);

            pnlAuxiliaryFuctionButtons.AutoSize = false;
            pnlAuxiliaryFuctionButtons.BorderStyle = BorderStyle.None;
            pnlAuxiliaryFuctionButtons.Dock = DockStyle.None;
            pnlAuxiliaryFuctionButtons.Enabled = true;
            pnlAuxiliaryFuctionButtons.Visible = true;
            pnlCenterDisplay.Controls.Add(pnlAuxiliaryFuctionButtons);

            pnlSecondFunctionButtons.AutoSize = false;
            pnlSecondFunctionButtons.BorderStyle = BorderStyle.None;
            pnlSecondFunctionButtons.Dock = DockStyle.None;
            pnlSecondFunctionButtons.Enabled = true;
            // Within the panels shown here, only this one is given a Tag.
            pnlSecondFunctionButtons.Tag = Constant.EmptyString;
            pnlSecondFunctionButtons.Visible = true;
            pnlCenterDisplay.Controls.Add(pnlSecondFunctionButtons);

            pnlCornerUnit.AutoSize = false;
            pnlCornerUnit.BorderStyle = BorderStyle.None;
            pnlCornerUnit.Dock = DockStyle.None;
            pnlCornerUnit.Enabled = true;
            pnlCornerUnit.Visible = true;
            pnlCenterDisplay.Controls.Add(pnlCornerUnit);

            // The diagram panels are children of the center display, like the bottom, auxiliary
            // and corner panels above.
            for (int i = pnlDiagramDisplay.GetLowerBound(0); i < pnlDiagramDisplay.GetLength(0); i++)
            {
                pnlDiagramDisplay[i] = new Panel();
                pnlDiagramDisplay[i].AutoSize = false;
                pnlDiagramDisplay[i].BorderStyle = BorderStyle.None;
                pnlDiagramDisplay[i].Dock = DockStyle.None;
                pnlDiagramDisplay[i].Enabled = true;
                pnlDiagramDisplay[i].Visible = true;
                pnlCenterDisplay.Controls.Add(pnlDiagramDisplay[i]);
            }
        }

        /// <summary>
        /// Adds the chart passed in directly to the form's Controls, not to a panel, and then
        /// styles it. Both axes have automatic scaling switched off, so their ranges stay wherever
        /// other code sets them and do not follow incoming data. The amplitude caption goes into
        /// the left-justified SubHeader instead of the hidden left-axis title.
        /// </summary>
        private void SpectralAnalysis_TeeChart_Initialize(AxTeeChart.AxTChart _TeeChart)
        {
            this.Controls.Add(_TeeChart);

            // 3D display
            _TeeChart.Aspect.View3D = false;
            // depth in percent
            _TeeChart.Aspect.Chart3DPercent = 100;
            // frame of chart
            _TeeChart.Frame.EndStyle = TeeChart.EPenEndStyle.esSquare;
            _TeeChart.Frame.Style = TeeChart.EChartPenStyle.psSolid;
            _TeeChart.Frame.Visible = false;
            _TeeChart.Frame.Width = 1;
            // back wall
            _TeeChart.Walls.Back.Gradient.Visible = false; // Show or hide a gradient fill
            _TeeChart.Walls.Back.Size = 1;
            _TeeChart.Walls.Back.Transparent = false;
            _TeeChart.Walls.Back.Visible = true; // visible or not
            // wall of chart
            _TeeChart.Walls.Visible = true; // visible or not
            // margins
            _TeeChart.Panel.MarginTop = 2;
            _TeeChart.Panel.MarginBottom = 2;
            _TeeChart.Panel.MarginLeft = 1;
            _TeeChart.Panel.MarginRight = 3;
            // axis
            _TeeChart.Axis.DrawAxesBeforeSeries = true;
            _TeeChart.Axis.Visible = true;
            _TeeChart.Axis.Left.GridPen.EndStyle = TeeChart.EPenEndStyle.esSquare;
            _TeeChart.Axis.Left.GridPen.Style = TeeChart.EChartPenStyle.psSolid;
            _TeeChart.Axis.Left.GridPen.Visible = true;
            _TeeChart.Axis.Left.GridPen.Width = 1;
            _TeeChart.Axis.Left.MinorGrid.EndStyle = TeeChart.EPenEndStyle.esSquare;
            _TeeChart.Axis.Left.MinorGrid.Style = TeeChart.EChartPenStyle.psSmallDots;
            _TeeChart.Axis.Left.MinorGrid.Visible = true;
            _TeeChart.Axis.Left.MinorGrid.Width = 1;
            _TeeChart.Axis.Left.MinorTickCount = 4;
            _TeeChart.Axis.Left.Ticks.EndStyle = TeeChart.EPenEndStyle.esSquare;
            _TeeChart.Axis.Left.Ticks.Style = TeeChart.EChartPenStyle.psSolid;
            _TeeChart.Axis.Left.Ticks.Visible = true;
            _TeeChart.Axis.Left.Ticks.Width = 1;
            _TeeChart.Axis.Left.TickLength = 4;
            _TeeChart.Axis.Left.MinorTicks.EndStyle = TeeChart.EPenEndStyle.esSquare;
            _TeeChart.Axis.Left.MinorTicks.Style = TeeChart.EChartPenStyle.psSolid;
            _TeeChart.Axis.Left.MinorTicks.Visible = true;
            _TeeChart.Axis.Left.MinorTicks.Width = 1;
            _TeeChart.Axis.Left.MinorTickLength = 2;
            _TeeChart.Axis.Left.AxisPen.EndStyle = TeeChart.EPenEndStyle.esSquare;
            _TeeChart.Axis.Left.AxisPen.Style = TeeChart.EChartPenStyle.psSolid;
            _TeeChart.Axis.Left.AxisPen.Visible = true;
            _TeeChart.Axis.Left.AxisPen.Width = 1;
            // With Automatic, AutomaticMaximum and AutomaticMinimum all false, the left axis keeps
            // its set range. Because ClipPoints is on, values outside that range are cut off at
            // the edge rather than stretching the axis.
            _TeeChart.Axis.Left.Automatic = false;
            _TeeChart.Axis.Left.AutomaticMaximum = false;
            _TeeChart.Axis.Left.AutomaticMinimum = false;
            _TeeChart.Axis.Left.Title.Caption = string.Empty;
            _TeeChart.Axis.Left.Title.Visible = false;
            _TeeChart.Axis.Left.TitleSize = 0;
            _TeeChart.Axis.Left.Labels.Angle = 0;
            _TeeChart.Axis.Left.Labels.Align = TeeChart.EAxisLabelAlign.laDefault;
            _TeeChart.Axis.Left.Labels.OnAxis = true;
            // Left labels show numeric values, while the bottom axis further down uses talText,
            // which shows each point's text label instead of its X value.
            _TeeChart.Axis.Left.Labels.Style = TeeChart.EAxisLabelStyle.talValue;
            _TeeChart.Axis.Left.Labels.Visible = true;
            _TeeChart.Axis.Left.Otherside = false;
            // Ticks are drawn only where labels appear, and the minor grid adds four dotted
            // divisions between them.
            _TeeChart.Axis.Left.TickOnLabelsOnly = true;
            _TeeChart.Axis.Left.Inverted = false;
            _TeeChart.Axis.Left.Visible = true;
            _TeeChart.Axis.Bottom.GridPen.EndStyle = TeeChart.EPenEndStyle.esSquare;
            _TeeChart.Axis.Bottom.GridPen.Style = TeeChart.EChartPenStyle.psSolid;
            _TeeChart.Axis.Bottom.GridPen.Visible = true;
            _TeeChart.Axis.Bottom.GridPen.Width = 1;
            _TeeChart.Axis.Bottom.MinorGrid.EndStyle = TeeChart.EPenEndStyle.esSquare;
            _TeeChart.Axis.Bottom.MinorGrid.Style = TeeChart.EChartPenStyle.psSmallDots;
            _TeeChart.Axis.Bottom.MinorGrid.Visible = true;
            _TeeChart.Axis.Bottom.MinorGrid.Width = 1;
            _TeeChart.Axis.Bottom.MinorTickCount = 4;
            _TeeChart.Axis.Bottom.Ticks.EndStyle = TeeChart.EPenEndStyle.esSquare;
            _TeeChart.Axis.Bottom.Ticks.Style = TeeChart.EChartPenStyle.psSolid;
            _TeeChart.Axis.Bottom.Ticks.Visible = true;
            _TeeChart.Axis.Bottom.Ticks.Width = 1;
            _TeeChart.Axis.Bottom.TickLength = 4;
            _TeeChart.Axis.Bottom.MinorTicks.EndStyle = TeeChart.EPenEndStyle.esSquare;
            _TeeChart.Axis.Bottom.MinorTicks.Style = TeeChart.EChartPenStyle.psSolid;
            _TeeChart.Axis.Bottom.MinorTicks.Visible = true;
            _TeeChart.Axis.Bottom.MinorTicks.Width = 1;
            _TeeChart.Axis.Bottom.MinorTickLength = 2;
            _TeeChart.Axis.Bottom.AxisPen.EndStyle = TeeChart.EPenEndStyle.esSquare;
            _TeeChart.Axis.Bottom.AxisPen.Style = TeeChart.EChartPenStyle.psSolid;
            _TeeChart.Axis.Bottom.AxisPen.Visible = true;
            _TeeChart.Axis.Bottom.AxisPen.Width = 1;
            _TeeChart.Axis.Bottom.Automatic = false;
            _TeeChart.Axis.Bottom.AutomaticMaximum = false;
            _TeeChart.Axis.Bottom.AutomaticMinimum = false;
            // Built as title plus unit in square brackets with no space between. A title T and
            // unit U give "T[U]".
            _TeeChart.Axis.Bottom.Title.Caption = Constant.SpectralAnalysisAxisTitle[1] + "[" + Unit.UnitConversion.FrequencyUnit[1] + "]";
            _TeeChart.Axis.Bottom.Title.Visible = true;
            _TeeChart.Axis.Bottom.TitleSize = 0;
            _TeeChart.Axis.Bottom.Labels.Angle = 0;
            _TeeChart.Axis.Bottom.Labels.Align = TeeChart.EAxisLabelAlign.laDefault;
            _TeeChart.Axis.Bottom.Labels.OnAxis = true;
            _TeeChart.Axis.Bottom.Labels.Style = TeeChart.EAxisLabelStyle.talText;
            _TeeChart.Axis.Bottom.Labels.Visible = true;
            _TeeChart.Axis.Bottom.Otherside = false;
            _TeeChart.Axis.Bottom.TickOnLabelsOnly = true;
            _TeeChart.Axis.Bottom.Inverted = false;
            _TeeChart.Axis.Bottom.Visible = true;
            // Title, Footer
            _TeeChart.Header.Text.Clear();
            _TeeChart.Header.Visible = true;
            _TeeChart.SubHeader.Text.Clear();
            // The left-axis title is hidden, so this line of the SubHeader acts as the amplitude
            // axis caption, built the same way as the bottom title.
            _TeeChart.SubHeader.Text.Add(Constant.SpectralAnalysisAxisTitle[0] + "[" + Unit.UnitConversion.AmplitudeUnit[0] + "]");
            _TeeChart.SubHeader.Alignment = TeeChart.ETitleAlignment.taLeftJustify;
            _TeeChart.SubHeader.Visible = true;
            _TeeChart.Footer.Text.Clear();
            _TeeChart.Footer.Visible = false;
            _TeeChart.SubFooter.Text.Clear();
            _TeeChart.SubFooter.Visible = false;
            // scroll and panning
            _TeeChart.Scroll.Enable = TeeChart.EChartScroll.pmVertical;
            _TeeChart.Scroll.MouseButton = TeeChart.EMouseButton.mbRight;
            _TeeChart.Zoom.Enable = false;
            // others
            _TeeChart.ClipPoints = true;
            // The interval is set, but the chart's timer event does not fire until TimerEnabled is
            // turned on.
            _TeeChart.TimerInterval = 1200;
            _TeeChart.TimerEnabled = false;
        }
    }
}
