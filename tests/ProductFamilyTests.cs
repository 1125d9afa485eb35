/*
 * Builds product families from a sample product database and checks each one field by field.
 * WithDatabase opens the database around every test body, Create makes a family that a using block
 * disposes, and the Describe overloads flatten families, connectors and their parameters into
 * strings compared with expected text. The class is unsafe because the database handle and several
 * family fields are native pointers. The handle is a local of WithDatabase, so the pointer a test
 * gets is valid only while its body runs.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;
using static Welvidor.RevitCommonUtils.Tests.Samples;

namespace Welvidor.RevitCommonUtils.Tests
{
    // Product families made from the sample product database under data/
    public unsafe class ProductFamilyTests
    {
        /// <summary>
        /// A custom delegate is needed because a pointer type cannot be a generic type argument, so
        /// Action&lt;CQbase*&gt; is not allowed.
        /// </summary>
        delegate void DatabaseUse(CQbase* qb);

        // Runs the use on the sample product database, opened and closed around it
        static void WithDatabase(DatabaseUse use)
        {
            CQbase qb;
            // openQb fills the stack-allocated handle through its address. If it fails, the
            // assertion throws before any use runs and nothing is closed.
            Assert.True(QpdUtils.openQb(&qb, Data("Products.ddq"), Data("Products.qpd"), true));
            try
            {
                use(&qb);
            }
            finally
            {
                // closeQb runs in finally, so a failing assertion inside a use still closes the
                // database before the next test opens it again.
                QpdUtils.closeQb(&qb);
            }
        }

        /// <summary>
        /// Names a parameter by its built-in id, or by its name when it has none, and adds '=value'
        /// from the string or the integer according to the storage type. An associated family
        /// parameter follows '-&gt;'; when it is not existing, its type, ',type' and ',=formula'
        /// are listed in parentheses, as in 'CONNECTOR_RADIUS-&gt;MC_R(HVACDuctSize)'. An
        /// associated built-in parameter also follows '-&gt;'.
        /// </summary>
        static string Describe(CRevElementParam p)
        {
            string s = p.builtInParam != BuiltInParameter.INVALID ? p.builtInParam.ToString() : p.name;
            if (p.value != null)
                s += "=" + (p.value.storageType == StorageType.String ? p.value.valueStr : p.value.valueInt.ToString());
            CRevFamilyParam f = p.associatedFamilyParam;
            if (f != null)
                s += "->" + f.name + (f.isExisting ? "" : "(" + f.type + (f.isTypeParam ? ",type" : "") + (string.IsNullOrEmpty(f.formula) ? "" : ",=" + f.formula) + ")");
            if (p.associatedBuiltInParam != BuiltInParameter.INVALID)
                s += "->" + p.associatedBuiltInParam;
            return s;
        }

        static string Describe(CRevFamilyConnector c)
        {
            // Picks the system type field by discipline: duct, pipe, or else the electrical one.
            // Each is boxed to object so the conditional expression has one type.
            object system = c.mepDiscipline == CMepDiscipline.Duct ? (object)c.dSystemType : c.mepDiscipline == CMepDiscipline.Pipe ? (object)c.pSystemType : c.eSystemType;
            return c.qmdTypeID + " " + c.mepDiscipline + " " + system + " " + c.creationMethod + ": " + string.Join(", ", c.connectorParams.Select(Describe));
        }

        /// <summary>
        /// 'static' takes precedence over 'parametric'. The built-in family parameters are written
        /// as their integer id '=' valueInt, and rfaParams appears as the raw string.
        /// </summary>
        static string Describe(CProductFamily f)
        {
            return f.GetType().Name + " " + f.builtInCategory + " " + f.familyName + "/" + f.symbolName + (f.isStatic ? " static" : f.isParametric ? " parametric" : "")
                + " host " + f.hostType + " rfa " + f.rfaParams + " bip " + string.Join(",", f.builtInFamilyParams.Select(b => (int)b.builtInParamDef + "=" + b.valueInt))
                + " fam " + string.Join(",", f.familyParams.Select(p => p.name));
        }

        static CProductFamily Create(CQbase* qb, string partClass, string productId)
        {
            // The part class is looked up by name; the last argument is the product id with dashes
            // turned to underscores, so 'DF-400' becomes 'DF_400'.
            return CProductFamily.createProductFamily(qb, QpdUtils.partClassNameToId(partClass), productId, "", productId.Replace("-", "_"));
        }

        [Fact]
        public void TheProductFamilyOfEachPartClassIsFilledFromTheDatabase()
        {
            // the connector type ids each product family keeps
            int[] ids = { 0, 200, 201, 259, 260, 300, 301, 379, 380, 700, 701, 719, 720 };
            // kept lists the ids that skipConnector does not reject. The sample ids sit on both
            // sides of range edges, so '201,259' shows 201 and 259 kept while 200 and 260 are not.
            Func<CProductFamily, string> kept = f => string.Join(",", ids.Where(id => !f.skipConnector(id)));
            WithDatabase(qb =>
            {
                // The cast asserts that the factory chose the air-terminal subclass for this part
                // class.
                using (CAirTerminalFamily f = (CAirTerminalFamily)Create(qb, "SupplyAirTerminal", "AT-125"))
                {
                    Assert.Equal("CAirTerminalFamily OST_DuctTerminal Supply Diffuser/AT 125 static host 0 rfa MC_R=62.5 bip -1114399=1 fam ", Describe(f));
                    Assert.Equal(new[] { "201 Duct SupplyAir PositionDirectionParameterized: RBS_DUCT_FLOW_DIRECTION_PARAM=1, RBS_DUCT_FLOW_CONFIGURATION_PARAM=1, "
                        + "CONNECTOR_PROFILE_TYPE=0, CONNECTOR_RADIUS->MC_R(HVACDuctSize), RBS_DUCT_FLOW_PARAM->Flow(HVACAirflow,type)" }, f.rfaConnectors.Select(Describe));
                    // The origin is compared with IsAlmostEqualTo because 300 / 304.8 is not exact
                    // in floating point.
                    Assert.True(new XYZ(0, 0, 300 / 304.8).IsAlmostEqualTo(f.rfaConnectors[0].origin));
                    Assert.Equal(125f, f.ductSize->diameter);
                    // The symbol is a native pointer owned by the family, so it is read only
                    // inside the using block, before disposal.
                    CMcSymbolModel* symbol = f.mcs2Dsymbol;
                    Assert.Equal(new[] { 1000, 5, 2, 5, 2 }, new[] { symbol->orientation, symbol->templateType, symbol->scale, symbol->curveCount, symbol->textCount });
                    Assert.Equal("3 -1 150 2 -1 100 1 0 0", string.Join(" ", symbol->curves[0].kind, symbol->curves[0].shape, symbol->curves[0].x2,
                        symbol->curves[1].kind, symbol->curves[1].shape, symbol->curves[1].y3, symbol->curves[2].kind, symbol->curves[2].shape, symbol->curves[2].loop));
                    Assert.Equal("S Flow=50 l/s 90", new string(symbol->texts[0].text) + " " + new string(symbol->texts[1].tag) + "=" + new string(symbol->texts[1].text) + " " + symbol->texts[1].angle);
                    Assert.Equal((int)TextAlignFlags.TEF_ALIGN_MIDDLE, symbol->texts[1].vAlign);
                    Assert.Equal(new[] { 1, 4 }, new[] { f.airArrowSymbol->templateType, f.airArrowSymbol->curveCount });
                    Assert.Equal("201,259", kept(f));
                    // the using disposes it once more, and frees nothing twice
                    f.Dispose();
                }
                // Declared as the base type; Describe reveals that the factory produced
                // CFanFamily.
                using (CProductFamily f = Create(qb, "Fan", "DF-400"))
                {
                    Assert.Equal("CFanFamily OST_DuctAccessory Duct Fan/DF_400 static host 0 rfa MC_B1=400;MC_H1=200;MC_B2=400;MC_H2=200 bip  fam ", Describe(f));
                    // Each of the two rectangular connectors maps its width and height to its own
                    // pair of rfa parameters, matching the four entries in the rfa string.
                    Assert.Equal(new[] {
                        "201 Duct Global PositionDirectionParameterized: RBS_DUCT_FLOW_CONFIGURATION_PARAM=0, RBS_DUCT_FLOW_DIRECTION_PARAM=0, CONNECTOR_PROFILE_TYPE=1, "
                            + "CONNECTOR_WIDTH->MC_B1(HVACDuctSize), CONNECTOR_HEIGHT->MC_H1(HVACDuctSize)",
                        "202 Duct Global PositionDirectionParameterized: RBS_DUCT_FLOW_CONFIGURATION_PARAM=0, RBS_DUCT_FLOW_DIRECTION_PARAM=0, CONNECTOR_PROFILE_TYPE=1, "
                            + "CONNECTOR_WIDTH->MC_B2(HVACDuctSize), CONNECTOR_HEIGHT->MC_H2(HVACDuctSize)" }, f.rfaConnectors.Select(Describe));
                }
                using (CRadiatorFamily f = (CRadiatorFamily)Create(qb, "RadiatorHW", "RAD-22-600"))
                {
                    Assert.Equal("CRadiatorFamily OST_MechanicalEquipment Panel Radiator/22 600x500 static host 200 rfa MC_R1=7.5;MC_R2=7.5;W2=600 bip  fam ", Describe(f));
                    // Only 321 and 351 are created, even though kept below lets through ids from
                    // 301 to 379.
                    Assert.Equal(new[] { 321, 351 }, f.rfaConnectors.Select(c => c.qmdTypeID));
                    // pipeSize is read from the first connector, and the template path begins with
                    // a backslash.
                    Assert.Equal("22-600 15 600 500 \\Mechanical_Equipment_Heating_Radiator_FB.rfa", string.Join(" ", f.productCode, f.rfaConnectors[0].pipeSize, f.length, f.height, f.familyTemplate));
                    Assert.Equal("301,379", kept(f));
                }
                using (CProductFamily f = Create(qb, "Manifold", "MAN-2"))
                {
                    // The manifold is parametric, unlike the static families above.
                    Assert.Equal("CManifoldFamily OST_PipeAccessory Manifold/2+2 parametric host 0 rfa L2D=300;W2D=20 bip  fam ", Describe(f));
                    // Each main connector's flow parameter carries a formula over the branch
                    // flows, the supply main summing both supply branches, while the branch
                    // connectors carry plain type parameters.
                    Assert.Equal(new[] {
                        "321 Pipe SupplyHydronic PositionDirectionParameterized: RBS_PIPE_FLOW_DIRECTION_PARAM=1, RBS_PIPE_FLOW_DIRECTION_PARAM=1, RBS_PIPE_FLOW_CONFIGURATION_PARAM=1, "
                            + "RBS_CONNECTOR_DESCRIPTION=Main_1_1, RBS_PIPE_FLOW_PARAM->Flow supply main(PipingFlow,type,=Flow supply 1+Flow supply 2)",
                        "322 Pipe SupplyHydronic PositionDirectionParameterized: RBS_PIPE_FLOW_DIRECTION_PARAM=2, RBS_PIPE_FLOW_DIRECTION_PARAM=2, RBS_PIPE_FLOW_CONFIGURATION_PARAM=0, "
                            + "RBS_CONNECTOR_DESCRIPTION=Branch_1_1, RBS_PIPE_FLOW_PARAM->Flow supply 1(PipingFlow,type)",
                        "323 Pipe SupplyHydronic PositionDirectionParameterized: RBS_PIPE_FLOW_DIRECTION_PARAM=2, RBS_PIPE_FLOW_DIRECTION_PARAM=2, RBS_PIPE_FLOW_CONFIGURATION_PARAM=0, "
                            + "RBS_CONNECTOR_DESCRIPTION=Branch_1_2, RBS_PIPE_FLOW_PARAM->Flow supply 2(PipingFlow,type)",
                        "351 Pipe ReturnHydronic PositionDirectionParameterized: RBS_PIPE_FLOW_DIRECTION_PARAM=2, RBS_PIPE_FLOW_DIRECTION_PARAM=2, RBS_PIPE_FLOW_CONFIGURATION_PARAM=1, "
                            + "RBS_CONNECTOR_DESCRIPTION=Main_2_1, RBS_PIPE_FLOW_PARAM->Flow return main(PipingFlow,type,=Flow return 1)",
                        "352 Pipe ReturnHydronic PositionDirectionParameterized: RBS_PIPE_FLOW_DIRECTION_PARAM=1, RBS_PIPE_FLOW_DIRECTION_PARAM=1, RBS_PIPE_FLOW_CONFIGURATION_PARAM=0, "
                            + "RBS_CONNECTOR_DESCRIPTION=Branch_2_1, RBS_PIPE_FLOW_PARAM->Flow return 1(PipingFlow,type)" }, f.rfaConnectors.Select(Describe));
                }
                using (CProductFamily f = Create(qb, "Sprinkler", "SPR-15"))
                {
                    Assert.Equal("CSprinklerFamily OST_Sprinklers Sprinkler/K80 static host 0 rfa MC_R=7.5 bip  fam ", Describe(f));
                    Assert.Equal(new[] { "481 Pipe FireProtectWet PositionDirectionParameterized: RBS_PIPE_FLOW_PARAM->magi_sprinkler_qv(PipingFlow,type), "
                        + "RBS_PIPE_FLOW_DIRECTION_PARAM=1, RBS_PIPE_FLOW_CONFIGURATION_PARAM=1, CONNECTOR_RADIUS->MC_R(PipeSize)" }, f.rfaConnectors.Select(Describe));
                    // kept equals the whole id list, so skipConnector rejects none of the sample
                    // ids for a sprinkler.
                    Assert.Equal(string.Join(",", ids), kept(f));
                }
                using (CElectricalFamily f = (CElectricalFamily)Create(qb, "DistributionBoard", "DB-1"))
                {
                    // H2D has an empty value in the rfa string; the next test reads it back as 0.
                    Assert.Equal("CElectricalFamily OST_ElectricalEquipment Distribution Board/DB-1 static host 200 rfa L2D=500;H2D=;W2D=250 bip  fam ", Describe(f));
                    // Electrical connector parameters are linked to family parameters, except the
                    // apparent load, which is linked to its own built-in parameter.
                    Assert.Equal(new[] { "701 Electrical UndefinedSystemType PositionDirectionFixed: RBS_ELEC_APPARENT_LOAD->RBS_ELEC_APPARENT_LOAD, "
                        + "RBS_ELEC_NUMBER_OF_POLES->magiNumberOfPoles, RBS_ELEC_POWER_FACTOR->magiCosPhi, RBS_ELEC_VOLTAGE->magiVoltage, "
                        + "RBS_ELEC_LOAD_CLASSIFICATION->magiELoadClassification" }, f.rfaConnectors.Select(Describe));
                    // The radius and angle fields are native arrays read with get(index), so index
                    // 1 of the radius is 0 while index 0 is 1000.
                    Assert.Equal("1 1000 0 360 1000", string.Join(" ", f.oprType, f.oprRadius_mm->get(0), f.oprRadius_mm->get(1), f.oprAngle_deg->get(0), f.shapeSize->height));
                    Assert.Equal("701,719", kept(f));
                }
            });
        }

        [Fact]
        public void RfaParameterStringsAddSetAndReadPresentAbsentAndEmptyEntries()
        {
            WithDatabase(qb =>
            {
                using (CProductFamily f = Create(qb, "DistributionBoard", "DB-1"))
                {
                    // An entry is added only when its name is missing. A present name keeps its
                    // value, even an empty one like 'b=', and an empty string gets no leading ';'.
                    Assert.Equal("a=1;b=2", f.addMissingRfaParams("a=1;b=2", "b", "9"));
                    Assert.Equal("a=1;b=;c=5", f.addMissingRfaParams("a=1;b=", "c", "5"));
                    Assert.Equal("a=1;b=", f.addMissingRfaParams("a=1;b=", "b", "5"));
                    Assert.Equal("c=5", f.addMissingRfaParams("", "c", "5"));

                    // modifyRfaParams replaces the value of an existing entry, including an empty
                    // one, and appends a missing entry like addMissingRfaParams does.
                    Assert.Equal("a=1;b=9;c=3", f.modifyRfaParams("a=1;b=2;c=3", "b", "9"));
                    Assert.Equal("a=1;b=9", f.modifyRfaParams("a=1;b=", "b", "9"));
                    Assert.Equal("a=1;c=5", f.modifyRfaParams("a=1", "c", "5"));
                    Assert.Equal("c=5", f.modifyRfaParams("", "c", "5"));

                    // These calls read the family's own 'L2D=500;H2D=;W2D=250'. A present value
                    // gives 500, while an empty value and an absent name both give 0.
                    Assert.Equal(500.0, f.valueFromRfaParamString("L2D"));
                    Assert.Equal(0.0, f.valueFromRfaParamString("H2D"));
                    Assert.Equal(0.0, f.valueFromRfaParamString("X2D"));
                    // a name that only ends another entry's name
                    Assert.Equal(0.0, f.valueFromRfaParamString("D"));
                }
            });
        }
    }
}
