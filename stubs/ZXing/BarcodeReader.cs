// Stand-in for ZXing.Net's platform BarcodeReader (Unity build): the real reader of the ZXing.Net
// package, decoding raw luminance bytes.
namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric { }
}
