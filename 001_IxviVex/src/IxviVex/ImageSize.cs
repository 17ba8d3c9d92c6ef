// ImageSize: the size of a picture placeholder in a product table column (the class is missing; written from
// Merge2Word.WordMerge, which fills it from a Word inline shape and sizes the merged pictures by it).
namespace IxviVex
{
    public class ImageSize
    {
        public float Height { get; set; }
        public float Width { get; set; }
    }
}
