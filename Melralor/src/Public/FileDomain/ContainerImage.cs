namespace Melralor.Public.FileDomain
{
    /// <summary>
    /// Image subtype that adds a sequence ID. Both constructors pass straight through to the Image
    /// ones.
    /// </summary>
    public class ContainerImage : Image
    {
        public ContainerImage(string absoluteLocation)
            : base(absoluteLocation)
        {
            
        }

        /// <summary>
        /// This is for js created when we have the whole list of them and could
        /// get the containerpathstprefixturi from ControllerContext
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="absoluteLocation"></param>
        /// <param name="containerLocation"></param>
        public ContainerImage(string fileName, string absoluteLocation, string containerLocation, string commonCntHash)
            : base(fileName, absoluteLocation, containerLocation, commonCntHash)
        {

        }

        /// <summary>
        /// Provided that the container is sequential. It enables advanced functions.
        /// Otherwise non sequential actions would be disabled (NSTA1)
        /// </summary>
        public int ContainerSymbolVirtSeqID
        {
            // Stays 0 until a caller sets it.
            get;
            set;
        }
  
    }
}
