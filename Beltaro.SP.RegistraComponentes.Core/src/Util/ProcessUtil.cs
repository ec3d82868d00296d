/*
 * Uses the Windows Restart Manager to find which processes hold a given file open. LockFinder
 * starts a session, registers the path, and calls RmGetList twice, once for the count and once to
 * fill a buffer. It maps each process ID to a Process object and ends the session in finally.
 * RefresData turns a process list into two text lines per process.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Util
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Runtime.InteropServices;

  public class ProcessUtil
  {
    /// <summary>
    /// Starting value for the reboot-reasons output argument of RmGetList.
    /// </summary>
    const int RmRebootReasonNone = 0;
    /// <summary>
    /// Character limits of the native name fields; the struct adds 1 to each for the terminator.
    /// </summary>
    const int CCH_RM_MAX_APP_NAME = 255;
    const int CCH_RM_MAX_SVC_NAME = 63;

    /// <summary>
    /// Only files are registered here; the application and service arguments are passed as 0 and
    /// null.
    /// </summary>
    [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto, SetLastError = true)]
    static extern int RmRegisterResources(uint pSessionHandle,
                                          UInt32 nFiles,
                                          string[] rgsFilenames,
                                          UInt32 nApplications,
                                          [In] RM_UNIQUE_PROCESS[] rgApplications,
                                          UInt32 nServices,
                                          string[] rgsServiceNames);

    [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto, SetLastError = true)]
    static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

    [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto, SetLastError = true)]
    static extern int RmEndSession(uint pSessionHandle);

    [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto, SetLastError = true)]
    static extern int RmGetList(
      uint dwSessionHandle,
      out uint pnProcInfoNeeded,
      ref uint pnProcInfo,
      [In][Out] RM_PROCESS_INFO[] rgAffectedApps,
      ref uint lpdwRebootReasons);

    enum RM_APP_TYPE
    {
      RmUnknownApp = 0,
      RmMainWindow = 1,
      RmOtherWindow = 2,
      RmService = 3,
      RmExplorer = 4,
      RmConsole = 5,
      RmCritical = 1000
    }

    /// <summary>
    /// Field order and sizes must match the native RM_PROCESS_INFO. CharSet.Auto marshals the
    /// strings as Unicode on Windows NT-based systems.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    struct RM_PROCESS_INFO
    {
      public RM_UNIQUE_PROCESS Process;

      /// <summary>
      /// ByValTStr stores the strings inline as fixed arrays of 256 and 64 characters, not as
      /// pointers.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
      public string strAppName;

      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
      public string strServiceShortName;

      public RM_APP_TYPE ApplicationType;
      public uint AppStatus;
      public uint TSSessionId;
      [MarshalAs(UnmanagedType.Bool)]
      public bool bRestartable;
    }

    /// <summary>
    /// A process is identified by its PID together with its start time.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct RM_UNIQUE_PROCESS
    {
      public int dwProcessId;
      public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
    }

    public static List<string> RefresData(List<Process> list)
    {
      List<string> retorno = new List<string>();

      foreach (Process current in list)
      {
        // MainWindowTitle is empty for processes without a main window. Each process adds two
        // entries, so three processes give six.
        retorno.Add("Principal executável: " + current.MainWindowTitle);
        retorno.Add("Nome do processo: " + current.ProcessName);
      }

      return retorno;
    }

    public static List<Process> LockFinder(string path)
    {
      uint handle;
      // A fresh GUID key gives each call its own session.
      string key = Guid.NewGuid().ToString();
      List<Process> processes = new List<Process>();

      // A nonzero result is a Win32 error code. It is thrown before the try because no session
      // exists yet to end.
      int res = RmStartSession(out handle, 0, key);
      if (res != 0)
      {
        throw new Exception("Could not begin restart session. Unable to determine file locker.");
      }

      try
      {
        const int ERROR_MORE_DATA = 234;
        uint pnProcInfoNeeded = 0,
             pnProcInfo = 0,
             lpdwRebootReasons = RmRebootReasonNone;

        string[] resources = new string[] { path }; // Just checking on one resource.

        res = RmRegisterResources(handle, (uint)resources.Length, resources, 0, null, 0, null);

        if (res != 0)
        {
          throw new Exception("Could not register resource.");
        }

        //Note: there's a race condition here -- the first call to RmGetList() returns
        //      the total number of process. However, when we call RmGetList() again to get
        //      the actual processes this number may have increased.
        res = RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, null, ref lpdwRebootReasons);

        // The first call passes an empty buffer. A result of 0 means no process holds the file, so
        // an empty list is returned; ERROR_MORE_DATA means pnProcInfoNeeded holds the count.
        if (res == ERROR_MORE_DATA)
        {
          // Create an array to store the process results
          RM_PROCESS_INFO[] processInfo = new RM_PROCESS_INFO[pnProcInfoNeeded];
          // pnProcInfo goes in as the buffer capacity and comes back as the number of entries
          // filled.
          pnProcInfo = pnProcInfoNeeded;

          // Get the list
          res = RmGetList(handle, out pnProcInfoNeeded, ref pnProcInfo, processInfo, ref lpdwRebootReasons);
          if (res == 0)
          {
            // Sized from the count actually filled by the second call.
            processes = new List<Process>((int)pnProcInfo);

            // Enumerate all of the results and add them to the 
            // list to be returned
            for (int i = 0; i < pnProcInfo; i++)
            {
              try
              {
                processes.Add(Process.GetProcessById(processInfo[i].Process.dwProcessId));
              }
              // catch the error -- in case the process is no longer running
              catch (ArgumentException) { }
            }
          }
          else
          {
            throw new Exception("Could not list processes locking resource");
          }
        }
        else if (res != 0)
        {
          throw new Exception("Could not list processes locking resource.Failed to get size of result.");
        }
      }
      catch (Exception ex)
      {
        // Every failure inside the try is rethrown as a plain Exception with "Lock Finder"
        // appended with no space, for example "Could not register resource.Lock Finder".
        throw new Exception(ex.Message + "Lock Finder");
      }
      finally
      {
        // Runs on every path once the session has started, including the rethrow above.
        RmEndSession(handle);
      }
      return processes;
    }
  }
}
