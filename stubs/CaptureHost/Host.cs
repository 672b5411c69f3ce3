// Stand-in for the capture host's objects that the add-in calls (see Program.cs).
using System;
using System.IO;
using System.Windows.Threading;
using SNAGITLib;

namespace CaptureHost
{
    class SnagIt : ISnagIt2, ISnagItAsyncOutput, ISnagitStatusReporterOutput
    {
        private readonly Dispatcher _dispatcher;

        public SnagIt(string filePath, bool isFromEditor, Dispatcher dispatcher)
        {
            FilePath = filePath;
            IsFromEditor = isFromEditor;
            _dispatcher = dispatcher;
            var isVideo = Path.GetExtension(filePath).ToLowerInvariant() == ".mp4";
            SelectedDocument = isVideo ? (ISnagItDocument)new VideoDocument(filePath) : new ImageDocument(filePath);
            CurrentOutputOptions = new OutputImageOptions { FileType = FileTypeOf(filePath) };
        }

        public string FilePath { get; private set; }
        public bool IsOutputRunning { get; set; }
        public ISnagItDocument SelectedDocument { get; private set; }
        public ISnagItOutputOptions CurrentOutputOptions { get; set; }
        public int TopLevelHWnd { get { return 0; } }
        public bool IsFromEditor { get; private set; }

        static snagImageFileType FileTypeOf(string filePath)
        {
            switch (Path.GetExtension(filePath).ToLowerInvariant())
            {
                case ".png": return snagImageFileType.siftPNG;
                case ".jpg":
                case ".jpeg": return snagImageFileType.siftJPEG;
                case ".gif": return snagImageFileType.siftGIF;
                case ".bmp": return snagImageFileType.siftBMP;
                case ".tif": return snagImageFileType.siftTIFF;
                default: return snagImageFileType.siftUnknown;
            }
        }

        public void StartAsyncOutput()
        {
            Console.WriteLine("async output started");
            IsOutputRunning = true;
        }

        public void FinishAsyncOutput(bool success)
        {
            Console.WriteLine("async output finished: " + success);
            IsOutputRunning = false;
            _dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(_dispatcher.InvokeShutdown));
        }

        public void StartOutputProgress(bool showProgress, bool canCancel)
        {
            Console.WriteLine("progress started");
        }

        public void ReportOutputProgress(int percent)
        {
            Console.WriteLine("progress " + percent + "%");
        }

        public void FinishOutputProgress(bool success, ref string outputLink)
        {
            Console.WriteLine("progress finished: " + success + " " + outputLink);
        }

        public void ShowToaster(ref string title, ref string message, ref string iconPath, bool clickable, ref string link)
        {
            Console.WriteLine("toaster: " + title + " - " + message + " (" + link + ")");
        }
    }

    class ImageDocument : ISnagItImageDocument, ISnagItImageDocumentSave, ISnagItDocument2
    {
        public ImageDocument(string filePath)
        {
            DocumentPath = filePath;
        }

        public snagDocumentType DocumentType { get { return snagDocumentType.sdtImage; } }
        public string DocumentPath { get; private set; }

        /// <summary>
        /// The capture is already a file of the output type, so saving copies it.
        /// </summary>
        public void SaveToFile(ref string path, snagImageFileType fileType, ISnagItImageFileTypeOptions options)
        {
            File.Copy(DocumentPath, path, true);
        }
    }

    class VideoDocument : ISnagItVideoDocument, ISnagItDocument2
    {
        public VideoDocument(string filePath)
        {
            DocumentPath = filePath;
        }

        public snagDocumentType DocumentType { get { return snagDocumentType.sdtVideo; } }
        public string DocumentPath { get; private set; }

        public void GetFile(ref string path, snagVideoFileType fileType, object options)
        {
            path = DocumentPath;
        }
    }

    class OutputImageOptions : ISnagItOutputOptions, ISnagItOutputImageOptions
    {
        public snagImageFileType FileType { get; set; }
        public ISnagItImageFileTypeOptions FileTypeOptions { get; set; }
    }

    /// <summary>
    /// The package folder is this program's; preferences go to CaptureHost/Dropbox in the
    /// application data folder.
    /// </summary>
    class OutputPreferences : SnagItOutputPreferences
    {
        public string PackageDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public string PreferencesDir
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CaptureHost", "Dropbox"); }
        }
    }
}
