/*
 * String helpers that split and compare container paths written with either forward slashes or
 * backslashes, without touching the file system. The splitting methods drop trailing separators,
 * find the last remaining separator and cut the string there. A path with no separator therefore
 * yields an empty string for both its name and its container. The comparers lower-case both paths
 * and strip spaces and slashes from both ends before matching, so letter case and trailing
 * separators never change the answer.
 */
using System;

namespace Melralor.Common
{
    public class ContainerPathUtils
    {
        /// <summary>
        /// For C:\pics\a.jpg\ the trailing slash is dropped, the last separator sits at index 7,
        /// and a.jpg is returned. A null path throws at the TrimEnd call.
        /// </summary>
        public String GetNameFromFullPath(string fullPath)
        {
            char[] delimiters = { '/', '\\' };
            fullPath = fullPath.TrimEnd(delimiters);
            int nameIndex = fullPath.LastIndexOfAny(delimiters);
            if (nameIndex == -1)
            {
                return String.Empty;
            }
            return fullPath.Substring(nameIndex + 1);
        }

        public String GetContainerPathFromFullPath(string fullPath)
        {
            char[] delimiters = { '/', '\\' };
            fullPath = fullPath.TrimEnd(delimiters);
            int nameIndex = fullPath.LastIndexOfAny(delimiters);
            if (nameIndex == -1)
            {
                return String.Empty;
            }
            String containerPath = fullPath.Substring(0, nameIndex);
            // The second trim removes doubled separators before the name: C:\pics\\a is cut to
            // C:\pics\ and returned as C:\pics.
            return containerPath.TrimEnd(delimiters);
        }

        /// <summary>
        /// Identical steps to GetContainerPathFromFullPath, so both give the same result for every
        /// input.
        /// </summary>
        public String GetParentFullPath(string fullPath)
        {
            char[] delimiters = { '/', '\\' };
            fullPath = fullPath.TrimEnd(delimiters);
            int nameIndex = fullPath.LastIndexOfAny(delimiters);
            if (nameIndex == -1)
            {
                return String.Empty;
            }
            String parentPath = fullPath.Substring(0, nameIndex);
            return parentPath.TrimEnd(delimiters);
        }

        /// <summary>
        /// Case-insensitive test after trimming spaces and slashes: true when the destination is the
        /// source itself or lies below it, so "C:\pics" is not a parent of "C:\pictures".
        /// </summary>
        public Boolean IsSecondCntSubContainerOfFirstCnt(String sourcePath, String destinationPath)
        {
            char[] delimiters = { ' ', '/', '\\' };
            String sourceRoot = sourcePath.ToLower().Trim(delimiters);
            String destination = destinationPath.ToLower().Trim(delimiters);
            if (destination == sourceRoot || destination.StartsWith(sourceRoot + "\\") || destination.StartsWith(sourceRoot + "/"))
            {
                return true;
            }
            return false;
        }

        public Boolean AreTheSameContainers(String sourcePath, String destinationPath)
        {
            char[] delimiters = { ' ', '/', '\\' };
            String sourceRoot = sourcePath.ToLower().Trim(delimiters);
            String destination = destinationPath.ToLower().Trim(delimiters);
            // Whole-string match after the same normalization. " C:\Pics\" matches "c:\pics", but
            // c:/pics does not match c:\pics because separators inside the path are kept as
            // written.
            if (destination.CompareTo(sourceRoot) == 0)
            {
                return true;
            }
            return false;
        }

    }
}
