// Stand-in for System.Windows.DataObject, IDataObject, DataFormats and DragDropEffects of WPF's
// PresentationCore (test runs under Mono only): data kept under format names, which commands keep
// clipboard data in and a drop target reads dropped files from; nothing is put on a clipboard here.
using System.Collections.Generic;

namespace System.Windows
{
    public interface IDataObject
    {
        object GetData(string format);

        bool GetDataPresent(string format);
    }

    public class DataObject : IDataObject
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public DataObject(string format, object data)
        {
            this.data[format] = data;
        }

        public object GetData(string format) => data.TryGetValue(format, out object value) ? value : null;

        public bool GetDataPresent(string format) => data.ContainsKey(format);
    }

    public static class DataFormats
    {
        public static readonly string FileDrop = "FileDrop";
    }

    [Flags]
    public enum DragDropEffects
    {
        None = 0,
        Copy = 1,
        Move = 2
    }
}
