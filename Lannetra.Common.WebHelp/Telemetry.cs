/*
 * Counts help calls in telemetry: each call adds 1 to a lowercase field named from the CHM file
 * name, target and OK/Fail status, under record Global.WebHelp.Full.
 */
using System;
using Lannetra.Components.Telemetry;
using Field = Lannetra.Components.Telemetry.Field;
using AggregationType = Lannetra.Components.Telemetry.AggregationType;
using TelemetryInt = Lannetra.Components.Telemetry.Telemetry;

namespace Lannetra.Common.WebHelp
{
    class Telemetry
    {
        public static void RecordHelpCall(string chmFilePath, string target, bool succeeded)
        {
            // Any exception while building or sending the record is swallowed, so telemetry cannot
            // make a help call fail.
            try
            {
                string chmFileName = System.IO.Path.GetFileName(chmFilePath);
                string resultStatus = succeeded ? "OK" : "Fail";
                // Example: path C:\Help\App.chm with target Intro, failed, gives field
                // app.chm_intro_fail.
                var field = new Field($"{chmFileName}_{target}_{resultStatus}".ToLowerInvariant(), 1, AggregationType.Add);
                var record = new Record("Global.WebHelp.Full", new Field[] { field });
                TelemetryInt.GetCurrentInstance().AddRecord(record, true);
            }
            catch
            {
            }
        }
    }
}
