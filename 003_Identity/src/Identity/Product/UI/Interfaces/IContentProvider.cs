/*
 * Supplies IContent per ContentType and a help Uri per AssistanceType.
 */
using System;

namespace Identity.Product.UI.Interfaces
{
   public interface IContentProvider
   {
      IContent GetContent(ContentType contentType);

      Uri GetHelpLink(AssistanceType linkType);
   }
}
