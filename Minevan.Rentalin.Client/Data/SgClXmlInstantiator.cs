/*
 * Client-side XML instantiator that adds nothing to SgXmlInstantiator beyond a public
 * parameterless constructor.
 */
using Minevan.Core.Data;
using Minevan.Rentalin.Client.App;
using Minevan.Rentalin.Common.Tools;
using Minevan.Rentalin.Common.Data;


namespace Minevan.Rentalin.Client.Data
{
    public class SgClXmlInstantiator : SgXmlInstantiator
    {
        public SgClXmlInstantiator()
        {}
    }
}
