-- Stand-in da base padrão que o instalador baixa (duck.sql) e importa no banco duck:
-- aqui só as tabelas locais que select.VersionOff/Consulta_Guid e Setup usam.
DROP TABLE IF EXISTS `versao`;
CREATE TABLE `versao` (
  `version` varchar(20) NOT NULL,
  `build` varchar(20) NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

DROP TABLE IF EXISTS `guid`;
CREATE TABLE `guid` (
  `guid` char(36) NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8;
