/*
 * Holds editable descriptive and geolocation metadata as a bindable view model, with an edit mode
 * paired to each text field. Text, coordinate and edit-mode setters store the value and raise a
 * change notification. The selection count, global mode and keyword dictionary are plain
 * auto-properties that raise none.
 */
using System;
using System.Collections.Generic;
using Melralor.Public.Common;

namespace Melralor.Public.FileDomain.Metadata
{
    /// <summary>
    /// This is a generalisation of the 
    /// ExifMetadataBridge and IPTCMetadataBridge  
    /// without the impact to be filled in their entirety and 
    /// be serialized. It also contains the Edit mode.
    /// </summary>
    public class MetadataEditViewModel : ViewModelBase
    {
        /// <summary>
        /// Replacing this list raises no change notification, so bound views are not told of a new
        /// list.
        /// </summary>
        public List<string> KeywordsDictionary
        {
            get;
            set;
        }

        private string title;
        public string Title
        {
            get { return title; }
            set
            {
                // Setters in this class notify on every assignment, even when the new value equals
                // the old one, unlike Image.FileName, which compares first.
                title = value;
                OnPropertyChanged("Title");
            }
        }

        private string comment;
        public string Comment
        {
            get { return comment; }
            set
            {
                comment = value;
                OnPropertyChanged("Comment");
            }
        }

        private string subject;
        public string Subject
        {
            get { return subject; }
            set
            {
                subject = value;
                OnPropertyChanged("Subject");
            }
        }

        private string authors;
        public string Authors
        {
            get { return authors; }
            set
            {
                authors = value;
                OnPropertyChanged("Authors");
            }
        }

        private string keywords;
        public string Keywords
        {
            get { return keywords; }
            set
            {
                // Keywords is a single string, separate from the KeywordsDictionary list, and
                // nothing in this class keeps the two in step.
                keywords = value;
                OnPropertyChanged("Keywords");
            }
        }


        /// <summary>
        /// Coordinates are nullable so that an absent value stays distinct from 0.0, which is a
        /// valid latitude or longitude.
        /// </summary>
        private Nullable<double> geoLatitude;
        public Nullable<double> GeoLatitude
        {
            get { return geoLatitude; }
            set
            {
                geoLatitude = value;
                OnPropertyChanged("GeoLatitude");
            }
        }

        private Nullable<double> geoLongitude;
        public Nullable<double> GeoLongitude
        {
            get { return geoLongitude; }
            set
            {
                geoLongitude = value;
                OnPropertyChanged("GeoLongitude");
            }
        }


        private Nullable<double> geoAzimuth;
        public Nullable<double> GeoAzimuth
        {
            get { return geoAzimuth; }
            set
            {
                geoAzimuth = value;
                OnPropertyChanged("GeoAzimuth");
            }
        }

        /// <summary>
        /// Each edit mode pairs with the field of the same name. The notification name must match
        /// the property name exactly for bindings to update.
        /// </summary>
        private MetadataEditMode titleEditMode;
        public MetadataEditMode TitleEditMode
        {
            get { return titleEditMode; }
            set
            {
                titleEditMode = value;
                OnPropertyChanged("TitleEditMode");
            }
        }

        private MetadataEditMode commentEditMode;
        public MetadataEditMode CommentEditMode
        {
            get { return commentEditMode; }
            set
            {
                commentEditMode = value;
                OnPropertyChanged("CommentEditMode");
            }
        }

        private MetadataEditMode subjectEditMode;
        public MetadataEditMode SubjectEditMode
        {
            get { return subjectEditMode; }
            set
            {
                subjectEditMode = value;
                OnPropertyChanged("SubjectEditMode");
            }
        }

        private MetadataEditMode authorsEditMode;
        public MetadataEditMode AuthorsEditMode
        {
            get { return authorsEditMode; }
            set
            {
                authorsEditMode = value;
                OnPropertyChanged("AuthorsEditMode");
            }
        }

        private MetadataEditMode keywordsEditMode;
        public MetadataEditMode KeywordsEditMode
        {
            get { return keywordsEditMode; }
            set
            {
                keywordsEditMode = value;
                OnPropertyChanged("KeywordsEditMode");
            }
        }


        /// <summary>
        /// SelItemCount raises no notification, so a bound view does not see later changes.
        /// </summary>
        public int SelItemCount
        {
            get;
            set;
        }

        /// <summary>
        /// GlobalEditMode is likewise a plain auto-property with no notification, and nothing here
        /// links it to the per-field modes above.
        /// </summary>
        public MetadataEditMode GlobalEditMode
        {
            get;
            set;
        }
    }
}
