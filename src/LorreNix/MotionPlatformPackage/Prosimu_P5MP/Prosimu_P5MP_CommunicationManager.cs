/*
 * Drives a four-actuator motion platform over a serial link. Pitch, roll and heave requests are
 * limited by the platform geometry and a safety fraction, turned into actuator lengths in meters,
 * normalized to 0..1, scaled to 16-bit set-points and framed as 14-byte packets. Each packet is
 * header AA 02, four big-endian values, a CRC-16 XMODEM and the trailer 55 00, and it is written
 * one byte at a time. OpenSerialPort must run before any send; it also transmits an AA 01 04
 * power-cap packet, and BeginMotionControl and SetPowerCap both go through it. The port and the
 * loaded flag are shared state, and disposing or finalizing the manager parks all actuators before
 * closing the port.
 */
using System;
using System.Linq;
using System.IO.Ports;
using UnityEngine;
using LorreNix.Debugger;
using Debug = LorreNix.Debugger.Debug;
namespace LorreNix.MotionPlatformPackage.Prosimu_P5MP
{
    /// <summary>
    /// Holds the geometry of one platform and the serial port that controls it; the geometry fields
    /// are only set by the constructor, and all angle and length math reads them.
    /// </summary>
    [Serializable]
    public class Prosimu_P5MP_CommunicationManager : IDisposable
    {
        #region Variables
        #region Basic informations
        /// <summary>
        /// Lever arm for pitch, used to derive the maximum pitch angle and the pitch term of each
        /// actuator length.
        /// </summary>
        float _platformLengthMeters;                //REAL HARDWARE PARAMETERS
        /// <summary>
        /// Lever arm for roll, used the same way as the length is for pitch.
        /// </summary>
        float _platformWidthMeters;                 //REAL HARDWARE PARAMETERS
        /// <summary>
        /// Full actuator stroke in meters; the middle position is half of it, and 0..1 output
        /// values are lengths divided by it.
        /// </summary>
        float _verrinsLengthMeters;                 //REAL HARDWARE PARAMETERS
        /// <summary>
        /// Clamped to 0..1 when sizing the usable stroke, and also used as the ± limit for -1..1
        /// values in GetPistonsLogicalValueFromValue.
        /// </summary>
        float _securityPercentage;                  //SOFRWARE LIMITETION 
        #endregion

        #region Communicaitons
        /// <summary>
        /// Set by a successful open and cleared by CloseSerialPort.
        /// </summary>
        bool _isLoaded = false;
        /// <summary>
        /// Null until OpenSerialPort runs; every send method writes to it directly.
        /// </summary>
        SerialPort _serialPort;                 //USB communication
        #endregion

        /// <summary>
        /// Records the first actuator's set-point each time GetBytesFromValues builds a frame.
        /// </summary>
        int lastVerrin1LogicalValue;

        #region Parameters getters/setters
        /*Getters*/
        #region Verrins/piston
        public float GetVerrinMaxSize() { return _verrinsLengthMeters * Mathf.Clamp01(_securityPercentage); }
        /// <summary>
        /// The usable stroke is centred on this point: with a 0.2 m stroke and 0.95 safety, the
        /// middle is 0.1, the usable stroke 0.19, GetVerrinMin 0.005 and GetVerrinMax 0.195.
        /// </summary>
        public float GetVerrinMiddlePosition() { return _verrinsLengthMeters / 2; }
        public float GetVerrinMin() { return GetVerrinMiddlePosition() - GetVerrinMaxSize() / 2; }
        public float GetVerrinMax() { return GetVerrinMiddlePosition() + GetVerrinMaxSize() / 2; }
        #endregion

        #region Platform
        public float GetPlatformLengthMeters()
        {
            return _platformLengthMeters;
        }
        public float GetPlatformWidthMeters()
        {
            return _platformWidthMeters;
        }
        #endregion

        public float GetVerrinLengthMeters() { return _verrinsLengthMeters; }

        #region Communications
        public bool IsLoaded()
        {
            return _isLoaded;
        }
        #endregion
        #endregion

        /// <summary>
        /// Full scale of a 16-bit set-point; -1..1 values are mapped onto 0..this, and the
        /// power-cap percentage is applied to it.
        /// </summary>
        private int ConvertToLogicalValue = 65535;
        #endregion

#region PriorityMethods
        #region Constructor & Destructor
        /// <summary>
        /// Only stores the geometry; no port is opened until BeginMotionControl or OpenSerialPort
        /// is called.
        /// </summary>
        public Prosimu_P5MP_CommunicationManager(float platformLengthMeters, float platformWidthMeters, float verrinsLengthMeters, float securityPercentage = 0.95f)
        {
            //LocalHardwareOptions
            _platformLengthMeters = platformLengthMeters;
            _platformWidthMeters = platformWidthMeters;
            _verrinsLengthMeters = verrinsLengthMeters;
            _securityPercentage = securityPercentage;
        }

        /// <summary>
        /// The finalizer and Dispose run the same shutdown, so the platform is parked even when
        /// Dispose is never called.
        /// </summary>
        ~Prosimu_P5MP_CommunicationManager() { Destructor(); }
        public void Dispose()
        {
            Destructor();
            // Stops the finalizer from running the shutdown a second time after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
        }
        void Destructor()
        {
            if (_serialPort != null && _serialPort.IsOpen)
            {
                // Sends mid-travel on every actuator before closing. This path goes through the
                // -1..1 mapping, so mid-travel is 0.
                SendValuesToPlatform(new float[] { 0f, 0f, 0f, 0f });
                _serialPort.Close();
            }
        }
        #endregion

        #region Control the platform
        /// <summary>
        /// Opens the port with the power cap at 100 percent. The result is true whenever this
        /// returns, because a failed Open throws out of OpenSerialPort instead.
        /// </summary>
        public bool BeginMotionControl(string COMPortName)
        {
            _isLoaded = OpenSerialPort(COMPortName, 100);
            return _isLoaded;
        }

        /// <summary>
        /// The angles and heave are -1..1 fractions of the reachable range. The actuator values
        /// come back as 0..1 and are framed through Prosimu_P5MP_LogicalValues, which uses the 0..1
        /// mapping rather than the -1..1 one.
        /// </summary>
        public void SendPosition(float pitch, float roll, float heave)
        {
            float[] pistonFromAngle = GetVerrinValues(pitch, roll, heave);
            SendValuesToPlatform(new Prosimu_P5MP_LogicalValues(pistonFromAngle));
        }
        #endregion

#endregion

#region SupportedMethods
        #region Angles (pitch & roll)
        /// <summary>
        /// This will give the real maximum angle that the platform can reach
        /// For the rest of MotionPlatformController, Vector2.x is relative to pitch and vector2.y is relative to roll
        ///</summary>
        ///<returns>Vector2(max possible pitch, max possible roll)</returns>
        public Vector2 GetRealMaxAmplitudes()
        {
            // Tilt whose tangent is the usable stroke over the platform length; for example, 0.19
            // m on a 1 m platform gives atan(0.19) ≈ 10.8°.
            float maxPitch = Mathf.Atan((GetVerrinMaxSize()) / GetPlatformLengthMeters()) * Mathf.Rad2Deg;
            float maxRoll = Mathf.Atan((GetVerrinMaxSize()) / GetPlatformWidthMeters()) * Mathf.Rad2Deg;
            return new Vector2(maxPitch, maxRoll);
        }

        /// <summary>
        /// This will give the maximum angle when using pitch and roll in a determinated position
        /// Use this to clamp up pitch and roll without making a perfect rectangle clamp to limit the working zone of the platform
        /// </summary>
        /// <param name="pitch"></param>
        /// <param name="roll"></param>
        /// <returns></returns>
        public Vector2 GetRelativesMaxAmplitudes(float pitch, float roll)
        {
            float realpitch = Mathf.Atan((GetVerrinMaxSize()) / GetPlatformLengthMeters()) * Mathf.Rad2Deg;
            float realroll = Mathf.Atan((GetVerrinMaxSize()) / GetPlatformWidthMeters()) * Mathf.Rad2Deg;
            pitch = Mathf.Clamp(pitch, -realpitch, realpitch);
            roll = Mathf.Clamp(roll, -realroll, realroll);

            // Sums each axis as a fraction of its own limit, so the allowed region is a diamond
            // instead of a rectangle.
            float factor = Mathf.Abs(pitch) / realpitch + Mathf.Abs(roll) / realroll;                       //Norm L1

            // With limits of 10° and 20° and an input of 5° and 15°, the factor is 0.5 + 0.75 =
            // 1.25, so the limits shrink to 8° and 16°; when the factor is 1 or less, the full
            // limits are kept.
            realpitch = factor <= 1 ? realpitch : realpitch / factor;
            realroll = factor <= 1 ? realroll : realroll / factor;
            return new Vector2(realpitch, realroll);
        }

        public Vector2 GetPitchRollFromTransform(Transform platform)
        {
            //We don't look for Euler angles, we want an unnormalize one (think about this about transformation applied before the rotation of the platform)
            float pitchEuler = platform.transform.localEulerAngles.x > 180 ? platform.transform.localEulerAngles.x - 360 : platform.transform.localEulerAngles.x;
            // localEulerAngles lie in 0..360, so values above 180 are shifted into -180..180 (350°
            // becomes -10°) before both angles are clamped to the diamond limits.
            float rollEuler = platform.transform.localEulerAngles.z > 180 ? platform.transform.localEulerAngles.z - 360 : platform.transform.localEulerAngles.z;

            Vector2 realAngles = GetRelativesMaxAmplitudes(pitchEuler, rollEuler);
            return new Vector2(Mathf.Clamp(pitchEuler, -realAngles.x, realAngles.x),
                                Mathf.Clamp(rollEuler, -realAngles.y, realAngles.y));
        }
        #endregion

        #region Verrins
        /*This calculate sizes of verrins considering the center of the platform is respecively, center of verrins (aka platform is a perfect square)
        This is not precise at all due to the fact that our platform have a rectangle shape and verrins retains a rectangle extremities*/
        public float[] GetVerrinSizesFromAnglesAndUp(float pitch, float roll, float up)
        {
            float[] sizes = new float[4];
            // Row 0 holds each actuator's sign for the pitch term and row 1 its sign for the roll
            // term: actuator 0 is (-,+), 1 is (-,-), 2 is (+,-) and 3 is (+,+).
            float[,] pos = new float[2, 4] { { -1, -1, 1, 1 }, { 1, -1, -1, 1 } };
            for (int i = 0; i < sizes.Length; i++)
            {
                // Starts at mid-stroke and adds the height change at that corner: half the length
                // times tan(pitch) plus half the width times tan(roll). For example, 5° on a 1 m
                // length adds about 0.044 m.
                sizes[i] = GetVerrinMiddlePosition()
                            + (pos[0, i]) * (GetPlatformLengthMeters() / 2) * Mathf.Tan(pitch * Mathf.Deg2Rad)
                            + (pos[1, i]) * (GetPlatformWidthMeters() / 2) * Mathf.Tan(roll * Mathf.Deg2Rad);
                // Heave is added after the tilt terms, and the sum is clamped to the usable
                // stroke, so large combined inputs saturate per actuator.
                sizes[i] = Mathf.Clamp(sizes[i] + up, GetVerrinMin(), GetVerrinMax());
            }
            return sizes;
        }

        /// <summary>
        /// Return platform value [0;1] from verrin sizes in meter [0;Vlength]
        /// </summary>
        /// <param name="verrinSizes"> Verrin sizes in meters [0; GetVerrinLengthMeters()]</param>
        /// <returns></returns>
        public float[] GetVerrinValues(float[] verrinSizes)
        {
            // Divides in place, so the caller's array is changed and is also the one returned; 0.1
            // m of a 0.2 m stroke gives 0.5.
            for (int i = 0; i < verrinSizes.Length; i++)
            {
                verrinSizes[i] = verrinSizes[i] / GetVerrinLengthMeters();
            }
            return verrinSizes;
        }

        /// <summary>
        /// All three inputs are -1..1 fractions; up becomes a heave of up times half the stroke in
        /// meters.
        /// </summary>
        public float[] GetVerrinValues(float pitch, float roll, float up)
        {
            Vector2 maxAmplitudes = GetRealMaxAmplitudes();
            Vector2 pitchRollRelative = new Vector2(pitch, roll);
            float normPitchRollRelative = pitchRollRelative.magnitude;
            // At up 0.5 the limit is 0.3, at up 0.1 it is about 0.54, and at up 0.9 it is about
            // 0.06. At up 0 the division gives infinity and the clamp yields 1, and at |up| 1 the
            // logarithm of 0 clamps to 0.
            float maxNormPitchRollRelative = Mathf.Clamp01(0.25f * Mathf.Log10((1 / Mathf.Abs(up)) - 1) + 0.3f);            //Math function is there to describe a logarithmic variation between ~0.30.. to 1 depending of the up value of the platform
            if (normPitchRollRelative > maxNormPitchRollRelative)
            {
                // Rescales the pitch/roll vector to the limit while keeping its direction; this is
                // only reached when the norm is positive.
                pitchRollRelative = pitchRollRelative / normPitchRollRelative * maxNormPitchRollRelative;
            }

            // Fractions are scaled into degrees by the real maximum angles, so a pitch of 0.5 with
            // a 10.8° limit asks for 5.4°.
            float[] angularVerrins = GetVerrinSizesFromAnglesAndUp(pitchRollRelative.x * maxAmplitudes.x, pitchRollRelative.y * maxAmplitudes.y, up * GetVerrinLengthMeters() / 2);
            return GetVerrinValues(angularVerrins);
        }
        #endregion

        #region Communications
        /*
        Open serial port for the Prosimu P5MP device
        */
        public bool OpenSerialPort(string COMPortName, int powerCap)
        {
            // Closes the port from an earlier call before a new SerialPort replaces it.
            if (_serialPort != null)
                CloseSerialPort();
            _serialPort = new SerialPort(COMPortName);
            // The device is driven at 19200 baud with 8 data bits, no parity and two stop bits,
            // with RTS and DTR raised.
            _serialPort.BaudRate = 19200;
            _serialPort.DataBits = 8;
            _serialPort.Parity = Parity.None;
            _serialPort.StopBits = StopBits.Two;
            _serialPort.RtsEnable = true;
            _serialPort.Handshake = Handshake.None;
            _serialPort.DtrEnable = true;
            Debug.Log("Trying to open serial port " + COMPortName, "PlatformCommunicationManager", DebugType.PLATFORM);
            // Exceptions from Open are not caught here and reach the caller, leaving _isLoaded
            // unchanged.
            _serialPort.Open();
            Debug.Log("Serial port opened", "PlatformCommunicationManager", DebugType.PLATFORM);
            _isLoaded = true;

            if (powerCap == 0)
                powerCap = 1;
            // The percentage is scaled onto 0..65535 with integer division and written in hex;
            // results under 4096 have three digits and get a leading zero. For example, 100 gives
            // FFFF, and 5 gives 3276, written as 0CCC.
            string finalPowerCap = (ConvertToLogicalValue * powerCap / 100) < 4096 ? "0" + (ConvertToLogicalValue * powerCap / 100).ToString("X") : (ConvertToLogicalValue * powerCap / 100).ToString("X");
            // The checksum covers AA 01 04, the two cap bytes and five zero bytes; the CRC method
            // strips the spaces, so the joins need none.
            string crcPowerCapString = Get_CRC_16_CCITT_XMODEM("AA 01 04" + finalPowerCap.Substring(0, 2) + finalPowerCap.Substring(2, 2) + "00 00 00 00 00");
            UnityEngine.Debug.Log("CRC : " + "AA 01 04" + finalPowerCap.Substring(0, 2) + finalPowerCap.Substring(2, 2) + "00 00 00 00 00" + " -> " + crcPowerCapString);
            // Uses the same 14-byte layout as the position frames: header, payload, CRC high then
            // low byte, and the 55 00 trailer.
            SendHexToPlatform(new string[] { "AA", "01", "04", finalPowerCap.Substring(0, 2), finalPowerCap.Substring(2, 2), "00", "00", "00", "00", "00", crcPowerCapString.Substring(0, 2), crcPowerCapString.Substring(2, 2), "55", "00" });
            return true;
        }

        /// <summary>
        /// This method send each value by itself insted of a with other values to avoid block sending
        /// </summary>
        /// <param name="values"></param>
        internal void SendValuesToPlatform(float[] values)
        {
            // Expects -1..1 values, which pass through the safety clamp and the 16-bit mapping
            // before framing.
            byte[] valuesAdaptedByte = GetBytesFromValues(values);
            try
            {
                foreach (byte b in valuesAdaptedByte)
                {
                    _serialPort.Write(new byte[] { b }, 0, 1);
                }
            }
            catch (System.Exception ex)
            {
                // Write failures, including a port that was never opened, are logged and
                // swallowed, so the caller gets no signal that the frame was lost.
                Debug.LogError("Can't send message : " + ex.Message, "PlatformCommunicationManager", DebugType.PLATFORM);
            }
        }
        /// <summary>
        /// Sends byte by byte like the float version, but the frame comes from ready 16-bit
        /// set-points, so no safety clamp is applied here.
        /// </summary>
        internal void SendValuesToPlatform(Prosimu_P5MP_LogicalValues prosimu_P5MP_LogicalValues)
        {
            byte[] valuesAdaptedByte = prosimu_P5MP_LogicalValues.ToByteArray();
            try
            {
                foreach (byte b in valuesAdaptedByte)
                {
                    _serialPort.Write(new byte[] { b }, 0, 1);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Can't send message : " + ex.Message, "PlatformCommunicationManager", DebugType.PLATFORM);
            }
        }

        /// <summary>
        /// Builds the frame exactly as SendValuesToPlatform would, but only logs it and writes
        /// nothing.
        /// </summary>
        internal void DebugSendValuesToPlatform(float[] values)
        {
            byte[] valuesAdaptedByte = GetBytesFromValues(values);

            Debug.Log("Send bytes : " + BitConverter.ToString(valuesAdaptedByte).Replace("-", " "), "PlatformCommunicationManager", DebugType.PLATFORM);
        }

        /// <summary>
        /// This method is used to send values froma hexa array
        /// </summary>
        /// <param name="hex"></param>
        internal void SendHexToPlatform(string[] hex)
        {
            // Each string must be one byte in hex, such as "AA" or "0C"; anything else makes
            // Convert.ToByte throw before the try block.
            byte[] bytesHex = GetBytesFromHex(hex);
            Debug.Log("Send bytes : " + BitConverter.ToString(bytesHex).Replace("-", " "), "PlatformCommunicationManager", DebugType.PLATFORM);
            try
            {
                // Unlike the value senders, this sends the whole packet in one Write call.
                _serialPort.Write(bytesHex, 0, bytesHex.Length);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Can't send message : " + ex.Message, "PlatformCommunicationManager", DebugType.PLATFORM);
            }
        }
        private byte[] GetBytesFromHex(string[] Hex)
        {
            byte[] bytes = new byte[Hex.Length];
            for (int i = 0; i < Hex.Length; i++)
            {
                bytes[i] = Convert.ToByte(Hex[i], 16);
            }
            return bytes;
        }
        #endregion
#endregion

#region Methods

        #region Communications
        /// <summary>
        /// Reopens the port with a new cap, using the \\.\COMn device path built from the number.
        /// </summary>
        public void SetPowerCap(int COMPort, int powerCap)
        {
            Debug.Log("Closing serial port");
            CloseSerialPort();
            Debug.Log("Openning serial port " + COMPort);
            OpenSerialPort("\\\\.\\COM" + COMPort, powerCap);
            Debug.Log("Success at openning serial port " + COMPort);
        }

        public bool CloseSerialPort()
        {
            try
            {
                // With no port yet, the exception lands in the catch and false is returned; the
                // loaded flag is only cleared on success.
                _serialPort.Close();
                _isLoaded = false;
                return true;
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                return false;
            }
        }
        #endregion
        #region CRC 16 CCIT_XMODEM
        /// <summary>
        /// This function will give the CRC-16 CCITT XMODEM code from the hexadecimal string analyzed
        /// </summary>
        /// <param name="hexaString"></param>
        /// <returns></returns>
        public static string Get_CRC_16_CCITT_XMODEM(string hexaString)
        {
            // Each pair of hex digits is read as one byte, so an even digit count is expected once
            // the spaces are removed.
            hexaString = hexaString.Replace(" ", string.Empty);//Remove all spaces in string

            byte[] dataInByte = Enumerable
                                .Range(0, hexaString.Length)
                                .Where(x => x % 2 == 0)
                                .Select(x => Convert.ToByte(hexaString.Substring(x, 2), 16))
                                .ToArray();

            UInt16 crc = 0;
            UInt16 temp;
            const UInt16 ICRC16_POLYNOM = 0x1021;
            // Lookup table for polynomial 0x1021, processed most significant bit first; entry i is
            // the CRC of byte i starting from 0.
            UInt16[] crcTable = new UInt16[256];

            // Compute the 16-bit CRC lookup table
            for (int i = 0; i < crcTable.Length; ++i)
            {
                // Compute the CRC for the index byte
                crc = 0;
                // Puts the index byte in the high half so its top bit lines up with bit 15 of the
                // register.
                temp = (UInt16)(i << 8);
                for (int bitCount = 0; bitCount < 8; ++bitCount)
                {
                    if (((crc ^ temp) & 0x8000) != 0)
                    {
                        crc = (UInt16)((crc << 1) ^ ICRC16_POLYNOM);
                    }
                    else
                    {
                        crc <<= 1;
                    }
                    temp <<= 1;
                }
                crcTable[i] = crc;
            }

            // Starts the register at 0, and no final XOR is applied.
            crc = 0;
            for (int i = 0; i < dataInByte.Length; i++)
            {
                // Shift binds tighter than & and ^, so the index is the high byte of crc XOR the
                // data byte, which is always in 0..255.
                crc = (UInt16)((crc << 8) ^ crcTable[(crc >> 8 ^ 0xff & dataInByte[i])]);
            }

            // Returns four uppercase hex digits, high byte first, which the callers split into two
            // bytes.
            return crc.ToString("X4");
        }
        #endregion



        #region Debug
        /// <summary>
        /// Pipeline for -1..1 inputs: clamp and scale to 0..65535, format each value as four hex
        /// digits, then frame.
        /// </summary>
        byte[] GetBytesFromValues(float[] pistonsValue)
        {
            int[] pistonsLogicalValue = GetPistonsLogicalValueFromValue(pistonsValue);
            lastVerrin1LogicalValue = pistonsLogicalValue[0];
            string[] pistonsHex = GetPistonsHexFromLogicalValues(pistonsLogicalValue);
            return GetBytesFromPistonHex(pistonsHex);
        }
        /// <summary>
        /// Expects four strings of four hex digits and reads only the first four digits of each.
        /// </summary>
        public static byte[] GetBytesFromPistonHex(string[] pistonsHex)
        {
            // Byte layout is AA 02, each actuator's high then low byte, the CRC high and low
            // bytes, then 55 00.
            byte[] hex = new byte[14];
            hex[0] = Convert.ToByte("AA", 16);
            hex[1] = Convert.ToByte("02", 16);
            hex[2] = Convert.ToByte(pistonsHex[0].Substring(0, 2), 16);
            hex[3] = Convert.ToByte(pistonsHex[0].Substring(2, 2), 16);
            hex[4] = Convert.ToByte(pistonsHex[1].Substring(0, 2), 16);
            hex[5] = Convert.ToByte(pistonsHex[1].Substring(2, 2), 16);
            hex[6] = Convert.ToByte(pistonsHex[2].Substring(0, 2), 16);
            hex[7] = Convert.ToByte(pistonsHex[2].Substring(2, 2), 16);
            hex[8] = Convert.ToByte(pistonsHex[3].Substring(0, 2), 16);
            hex[9] = Convert.ToByte(pistonsHex[3].Substring(2, 2), 16);
            // The CRC covers the header and the eight value bytes, not the trailer.
            string crcValue = Get_CRC_16_CCITT_XMODEM("AA 02 " + pistonsHex[0] + pistonsHex[1] + pistonsHex[2] + pistonsHex[3]);
            hex[10] = Convert.ToByte(crcValue.Substring(0, 2), 16);
            hex[11] = Convert.ToByte(crcValue.Substring(2, 2), 16);
            hex[12] = Convert.ToByte("55", 16);
            hex[13] = Convert.ToByte("00", 16);
            return hex;
        }
        int[] GetPistonsLogicalValueFromValue(float[] values)
        {
            int[] logicalValues = new int[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // Values are held within ± the safety fraction and mapped from -1..1 to 0..65535.
                // For example, 0 gives 32767.5, which RoundToInt makes 32768, and -0.95 gives
                // 1638.
                float realTimeValues = Mathf.Clamp(values[i], -_securityPercentage, _securityPercentage);
                realTimeValues = (1 + realTimeValues) * ConvertToLogicalValue / 2;
                logicalValues[i] = Mathf.RoundToInt(Mathf.Clamp(realTimeValues, 0, ConvertToLogicalValue));
            }
            return logicalValues;
        }
        string[] GetPistonsHexFromLogicalValues(int[] pistonsValue)
        {
            string[] hexValues = new string[pistonsValue.Length];
            for (int i = 0; i < pistonsValue.Length; i++)
            {
                // X4 pads to four uppercase digits, filling each two-byte slot for values in
                // 0..65535.
                hexValues[i] = pistonsValue[i].ToString("X4");
            }
            return hexValues;
        }
        #endregion
#endregion
    }
}
