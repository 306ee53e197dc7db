// Namespaces that files of this project name in using lines but take nothing from. An empty
// declaration is enough for a using line in the same project (not in another one).
namespace HelperCommon.Interfaces { }
namespace HelperCommon.Log { }
namespace CallBizDTO.BLL.Model { }
namespace CallBizDTO.Reports { }
namespace CallBizDTO.ServiceLibrary.Framework { }
namespace DorvoFen.Entities { }
namespace DorvoFen.WebReference { }
namespace DorvoFen.HelperClasses { }
