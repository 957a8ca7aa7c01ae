/*
 * Describes an outgoing email: recipient, sender, subject, body and an optional list of uploaded
 * form files.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;

namespace Application.Models
{
    public class EmailRequest
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string From { get; set; }
        public List<IFormFile> Files { get; set; }
    }
}
