/*
 * Plain settable holder pairing a FileNewDTO with an uploadedSize count and statusCode and error
 * strings; it has no behaviour of its own.
 */
using System;
using ixvatro.synclient.domain.model.dto;

namespace ixvatro.synclient.domain.service
{
    public class FileUploadDTO 
    { 
        public FileNewDTO file { get; set; }

        public Int64 uploadedSize { get; set; }
        public string statusCode { get; set; }
        public string error { get; set; }
    }
}
