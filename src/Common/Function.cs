using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading;
using System.Windows.Forms;

namespace Common
{
    public static class Function
    {
        private static SoundPlayer Player;

        /// <summary>
        /// Waits the given time. On the UI thread the messages keep being processed meanwhile, so
        /// the form stays responsive and Invoke calls of the worker threads can finish; any other
        /// thread just sleeps.
        /// </summary>
        public static void Delay(uint _Milliseconds)
        {
            if (Application.OpenForms.Count == 0 || Application.OpenForms[0].InvokeRequired)
            {
                Thread.Sleep((int)_Milliseconds);
                return;
            }
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Thread.Sleep(1);
            } while (watch.ElapsedMilliseconds < _Milliseconds);
        }

        /// <summary>
        /// True for a non-empty string of the digits 0-9 only.
        /// </summary>
        public static bool IsUnsign(string _Text)
        {
            return _Text.Length > 0 && _Text.All(c => c >= '0' && c <= '9');
        }

        /// <summary>
        /// Plays a wave file once (synchronously or not) or in a loop until the next call. A null
        /// or missing file only stops what is playing. Returns whether a sound was started.
        /// </summary>
        public static bool Play_Sound_File(string _FileName, bool _Synchronous, bool _Loop)
        {
            if (Player != null)
            {
                Player.Stop();
                Player.Dispose();
                Player = null;
            }
            if (_FileName == null || !File.Exists(_FileName))
            {
                return false;
            }
            Player = new SoundPlayer(_FileName);
            if (_Loop)
            {
                Player.PlayLooping();
            }
            else if (_Synchronous)
            {
                Player.PlaySync();
            }
            else
            {
                Player.Play();
            }
            return true;
        }

        /// <summary>
        /// A name made from the current time to the millisecond, e.g. "20240131_142501_123", so
        /// files and record folders sort by time.
        /// </summary>
        public static string Random_File_Name()
        {
            return DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
        }

        public static int Return_Max_Value<T>(IEnumerable<T> _Values) where T : IConvertible
        {
            return Convert.ToInt32(_Values.Max());
        }

        /// <summary>
        /// Steps the value and wraps around inside min..max, e.g. 15 + 1 in 0..15 gives 0 and
        /// 0 - 1 gives 15.
        /// </summary>
        public static int Variable_Increament_with_Loop(int _Value, int _Min, int _Max, int _Step)
        {
            int range = _Max - _Min + 1;
            return _Min + (((_Value + _Step - _Min) % range) + range) % range;
        }

        /// <summary>
        /// Steps the value and stops at min or max.
        /// </summary>
        public static int Variable_Increament_without_Loop(int _Value, int _Min, int _Max, int _Step)
        {
            return Math.Min(_Max, Math.Max(_Min, _Value + _Step));
        }
    }
}
