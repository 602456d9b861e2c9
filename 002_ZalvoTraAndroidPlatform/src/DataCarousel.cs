using System.Collections.Generic;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// What Utils.integraCarousel gathers for a carousel: the persons of the session and, in the
    /// same order, their ids, names, photos and courses, plus the position of the selected one.
    /// </summary>
    public class DataCarousel
    {
        public List<Persona> alumnosCarousel;
        public List<int> idalumnosCarousel;
        public List<string> namesCarousel;
        public List<string> photosCarousel;
        public List<string> cursoCarousel;
        public int indexSelectedCarousel;
    }
}
