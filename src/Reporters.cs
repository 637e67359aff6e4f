using System.Collections.Generic;

namespace Dravidor.Cooperative.Business
{
    /// <summary>
    /// Les IReporter disponibles
    /// </summary>
    public class Reporters : List<IReporter>
    {
    }
}
