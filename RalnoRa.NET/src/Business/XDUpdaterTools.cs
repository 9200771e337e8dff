/*
 * Updates local files from the update server. It hashes the local copies of a product's files with
 * MD5, then sends the product, OS/architecture and that checksum to the server's newerThan
 * endpoint. Each file the server returns is downloaded over the local one. SetUp must run before
 * Run, because Run reads the static product and architecture that SetUp stores. RunConfigured
 * instead goes through each product the server client lists, skipping those disabled in
 * DownloadPackConfig.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RalnoRa.Business.UpdatePack;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Entities.UpdatePack;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public class XDUpdaterTools
    {
        private static XDProduct _currentProduct;
        private static OperatingSystemArch _currentOsArch;
        private static readonly HttpClient Client = new HttpClient();
        /// <summary>
        /// Run hashes CoreFiles for the XDWebAPI product and FrameworkFiles for any other product.
        /// Both lists are paths relative to the working directory.
        /// </summary>
        private static readonly string[] CoreFiles = { "XDUpdaterClient.dll", "XDUpdaterLibrary.dll" };
        private static readonly string[] FrameworkFiles = { "XDUpdaterClient.exe", "XDUpdaterLibrary.dll" };
        // The update server's API address; the application setting "UpdaterServerUrl" replaces it when set.
        private static readonly string BaseUrl = ConfigurationManager.AppSettings["UpdaterServerUrl"] ?? "https://updater.example/api";

        public static void SetUp(XDProduct product)
        {
            _currentProduct = product;
            _currentOsArch = GetCurrentProcessArch();
        }

        /// <summary>
        /// Windows maps to Win64 or Win32 and X11 to Linux64 or Linux32. Any other platform is
        /// reported as MacOS, whatever its bitness.
        /// </summary>
        private static OperatingSystemArch GetCurrentProcessArch()
        {
            if (Environment.Is64BitProcess)
            {
                if (Platform.IsWindows)
                {
                    return OperatingSystemArch.Win64;
                }

                return Platform.IsX11 ? OperatingSystemArch.Linux64 : OperatingSystemArch.MacOS;
            }

            if (Platform.IsWindows)
            {
                return OperatingSystemArch.Win32;
            }

            return Platform.IsX11 ? OperatingSystemArch.Linux32 : OperatingSystemArch.MacOS;
        }

        public static async Task Run()
        {
            var fileBytes = GetAllFileBytes(GetDownloaderFilesForCurrentPlatform());
            var packCheckSum = CreateMd5Hash(fileBytes.ToArray()); 

            await UpdateFiles(await GetUpdatedFilesForPlatform((int) _currentProduct, _currentOsArch, packCheckSum), packCheckSum);
        }

        public static async Task RunConfigured()
        {
            var arch = GetCurrentProcessArch();

            var client = new XDUpdaterAzureClient();
            var configProvider = new ConfigProvider();
            var packConfig = new DownloadPackConfig();
            configProvider.Get(packConfig);

            var products = (await client.GetAvailableProducts()).Select(p => p.Id).ToList();

            foreach (var productId in products)
            {
                // Products missing from ConfiguredPacks are processed, and only an explicit false
                // skips one.
                if (packConfig.ConfiguredPacks.ContainsKey(productId) && !packConfig.ConfiguredPacks[productId])
                {
                    continue;
                }
                var productFiles = await client.GetFilesForProductAndOs(productId, (int) arch);
                var fileBytes = GetAllFileBytes(productFiles.Select(pf => pf.FileLocation).ToList());
                var packCheckSum = CreateMd5Hash(fileBytes.ToArray()); 

                var downloaderFiles = await GetUpdatedFilesForPlatform(productId, arch, packCheckSum);

                // this is to replace the downloaderfiles names and locations by the server ProductFile locations.
                var downloaderFilesWithServerLocation = downloaderFiles.Select(df =>
                {
                    // Each returned name is matched to a product file by its bare file name, and
                    // on a match it is replaced by the full FileLocation, so the download goes to
                    // that path. Unmatched names are kept. The lambda changes the returned objects
                    // in place.
                    df.FileName = productFiles.Find(pf => Path.GetFileName(pf.FileLocation) == df.FileName)?.FileLocation ??
                                  df.FileName;
                    return df;
                }).ToList();
                await UpdateFiles(downloaderFilesWithServerLocation, packCheckSum);
            }
        }

        /// <summary>
        /// Files are handled one at a time. A failed download is rethrown after the restore step,
        /// so later files in the list are not attempted.
        /// </summary>
        private static async Task UpdateFiles(IEnumerable<DownloaderFile> updatedDownloaderFiles, string packCheckSum)
        {
            foreach (var downloaderFile in updatedDownloaderFiles)
            {
                string savedFileName = null;
                if (File.Exists(downloaderFile.FileName))
                {
                    // The backup name is the file name plus the pack checksum. A leftover backup
                    // with that name is deleted first because File.Move throws when the target
                    // already exists.
                    savedFileName = downloaderFile.FileName + "." + packCheckSum;
                    if (File.Exists(savedFileName))
                    {
                        File.Delete(savedFileName);
                    }

                    File.Move(downloaderFile.FileName, savedFileName);
                }

                try
                {
                    using (var downloadClient = new WebClient())
                    {
                        await downloadClient.DownloadFileTaskAsync(new Uri(downloaderFile.Url), downloaderFile.FileName);
                    }
                }
                catch
                {
                    // Puts the backup back over whatever the failed download left behind. A file
                    // that did not exist before has no backup, so nothing is restored for it.
                    if (savedFileName != null && File.Exists(savedFileName))
                    {
                        if (File.Exists(downloaderFile.FileName))
                        {
                            File.Delete(downloaderFile.FileName);
                        }

                        File.Move(savedFileName, downloaderFile.FileName);
                    }

                    throw;
                }
            }
        }

        private static async Task<List<DownloaderFile>> GetUpdatedFilesForPlatform(int xdProduct,
            OperatingSystemArch operatingSystemArch, string packCheckSum)
        {
            // The server gets the local checksum and decides which files count as newer.
            var url = $"{BaseUrl}/Downloader/newerThan?xdProduct={xdProduct}&operatingSystem={(int) operatingSystemArch}&packCheckSum={packCheckSum}";
            var updatesResponse = await Client.GetAsync(url);
            // A non-success status or a body that fails to deserialize both give an empty list, so
            // nothing is updated. Exceptions thrown by GetAsync itself are not caught here.
            if (!updatesResponse.IsSuccessStatusCode)
                return new List<DownloaderFile>();

            try
            {
                var updatedDownloaderFiles =
                    JsonConvert.DeserializeObject<List<DownloaderFile>>(await updatesResponse.Content
                        .ReadAsStringAsync());

                return updatedDownloaderFiles;
            }
            catch (Exception)
            {
                return new List<DownloaderFile>();
            }
        }

        /// <summary>
        /// Concatenates the bytes of the existing files in list order, after one leading zero byte,
        /// and skips missing files. For example, a single file holding bytes 41 42 yields the
        /// sequence 00 41 42. A file appearing or disappearing therefore changes the hash.
        /// </summary>
        private static IEnumerable<byte> GetAllFileBytes(IEnumerable<string> downloaderFiles)
        {
            byte[] content = { 0 };
            return downloaderFiles.Where(File.Exists)
                .Aggregate(content,
                    (current, file) =>
                        current.Concat(File.ReadAllBytes(file))
                            .ToArray());
        }

        private static string CreateMd5Hash(byte[] input)
        {
            using (var md5Hash = MD5.Create())
            {
                var data = md5Hash.ComputeHash(input);

                // Produces lowercase hex without dashes: 32 characters for MD5's 16 bytes.
                return BitConverter.ToString(data).Replace("-", "").ToLower();
            }
        }

        private static IEnumerable<string> GetDownloaderFilesForCurrentPlatform()
        {
            return _currentProduct == XDProduct.XDWebAPI ? CoreFiles : FrameworkFiles;
        }
    }
}
