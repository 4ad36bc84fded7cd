/*
 * Language reply: a list of key and text pairs; each pair also inherits the common result fields.
 */
using System.Collections.Generic;

namespace SYDALIXShared.Models
{
    public class LanguageStringDetailsModel:ResponseModel
    {
        public string Key { get; set; }
        public string Text { get; set; }
    }

    public class LanguageStringsResponseModel:ResponseModel
    {
        public List<LanguageStringDetailsModel> LanguageStrings { get; set; }
    }
}
