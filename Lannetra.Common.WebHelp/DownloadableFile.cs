/*
 * Yields the lines of a WebHelp configuration file, taken either from a local file named in the
 * registry or from the web repository. A string registry value named "Local" plus the file name
 * without extension redirects the read to that path. Otherwise the path is resolved against the
 * effective base URL and downloaded. Lines are decoded as Windows-1252, and nothing is opened
 * until the caller starts enumerating. The mandatory flag decides whether a missing file ends the
 * sequence quietly or makes it fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Text;
using HMG.Core.Diagnostics.LoggingV4;

namespace Lannetra.Common.WebHelp
{
    internal class DownloadableFile : IHelpConfigurationFileSource
    {
        private static readonly Encoding _ansi1252Encoding = Encoding.GetEncoding(1252);
        private static Logger HmgLogger { get; } = LogManager.GetCurrentClassLogger();
        private readonly bool _isFileMandatory;

        public DownloadableFile(bool isFileMandatory)
        {
            _isFileMandatory = isFileMandatory;
        }

        public IEnumerable<string> ReadAllLines(string fileRelativePath)
        {
            Stream stream;
            // For "Proj/Map.h" the looked-up value is "LocalMap". In unit-test mode GetRegValue
            // returns a bool, which fails the string pattern, so the web branch is taken.
            if (Helpers.GetRegValue("Local" + Path.GetFileNameWithoutExtension(fileRelativePath)) is string localFilePath)
            {
                // For a mandatory file the existence check is skipped, so File.Open throws when
                // the redirected file is absent.
                if (!_isFileMandatory && !File.Exists(localFilePath))
                {
                    HmgLogger.Warn("{0} redirected to local file {1} by registry,\nbut no file found",
                        fileRelativePath, localFilePath);
                    yield break;
                }
                stream = File.Open(localFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                HmgLogger.Info("Reading file {0} from local file {1}\ndue to registry setting",
                    fileRelativePath, localFilePath);
            }
            else
            {
                stream = GetWebFileStream(fileRelativePath);
                if (stream == null)
                {
                    yield break;
                }
            }
            // The reader owns the stream and disposes it when enumeration finishes or when the
            // consumer disposes the enumerator early.
            using (var reader = new StreamReader(stream, _ansi1252Encoding))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    yield return line;
                }
            }
        }

        private Stream GetWebFileStream(string fileRelativePath)
        {
            // Resolution follows Uri rules. The base must end with "/" for the path to be appended
            // rather than replace its last segment, and an absolute path replaces the base
            // entirely.
            var uri = new Uri(new Uri(StaticConfiguration.GetEffectiveBaseUrl()), fileRelativePath);

            // OR-ing adds TLS 1.2 while keeping any protocols that were already enabled.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;

            using (var client = new WebClient())
            {
                // A cached copy is only used after the server confirms it is still current.
                client.CachePolicy = new RequestCachePolicy(RequestCacheLevel.Revalidate);

                try
                {
                    HmgLogger.Trace("Downloading from {0}", uri);
                    // The returned response stream outlives the WebClient's using block and is
                    // closed by the caller's reader.
                    return client.OpenRead(uri);
                }
                catch (WebException e)
                {
                    // For a mandatory file the exception is logged and rethrown, so it surfaces at
                    // the caller's enumeration. For an optional file, null ends the sequence with
                    // no lines.
                    if (_isFileMandatory)
                    {
                        var message = fileRelativePath + ": Download failed";
                        HmgLogger.Error(e, message);
                        throw;
                    }
                    HmgLogger.Info("optional File '{0}' not found on server", uri);
                    return null;
                }
            }
        }
    }
}
